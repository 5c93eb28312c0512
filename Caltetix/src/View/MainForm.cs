/*
 * Runs the main window of a datalogger client. It shows a project-explorer tree and a settings
 * panel for the workspace, project, datalogger and sensor levels, with four action buttons, a
 * Datalogger submenu, and a status line that swaps with a progress bar. Device commands (connect,
 * disconnect, logging, monitoring, data collection, settings upload) and import/export each run on
 * a background thread, which writes its outcome into the static _status or _collectionStatus. A
 * one-second UI timer, _timer1_Tick, reads those values and updates labels, buttons and menus,
 * while message boxes and progress-bar changes from workers go through Invoke-based helpers. The
 * nested MonitorListener receives device messages, feeds the monitoring panel and drives
 * collection progress, refreshing a timestamp under _monitorMutex that the watchdog in
 * MonitorCollection polls.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using MobilePractices.OpenFileDialogEx;
using Caltetix;
using Caltetix.Comm;
using Caltetix.Model;
using Caltetix.Model.Array;
using Caltetix.Controller;
using Caltetix.Settings;
using Caltetix.Settings.Datalogger;
using Caltetix.Settings.Sensor;
using Caltetix.View;
using Caltetix.View.Dialog;
using Caltetix.util;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Manager;
using JallaNix.ImporterExporter;
using BelveLio;
using BelveLio.Dialogs;
using BelveLio.Settings.Project;
using BelveLio.Settings.Workspace;

namespace Caltetix.View
{
   /// <summary>
   /// Main application window.
   /// </summary>
   public class MainForm : BelveLio.Dialogs.DialogBase
   {
      /// <summary>
      /// Command states. Click handlers set the in-progress values, worker threads write the
      /// outcome, and _timer1_Tick reads and advances them. The timer moves CMD_DONE, CONNECTED,
      /// DISCONNECTED, FAILED, LOGGING and MONITORING on to IDLE after handling them, and
      /// UPLOAD_DONE to MONITORING, LOGGING or CONNECTED.
      /// </summary>
      private enum statii  {   CMD_DONE,   COLLECTING,   CONNECTED,   CONNECTING,   DISCONNECTED,
                               DISCONNECTING,   EXPORTING_LOGGER,   EXPORTING_PROJ,   FAILED,   IDLE,   ID_MISMATCH,
                               IMPORTING_LOGGER,   IMPORTING_PROJ,   LOGGING,   LOGGER_EXPORT_DONE,   LOGGER_IMPORT_DONE,   MONITORING,
                               NONE,   PROJECT_EXPORT_DONE,   PROJECT_IMPORT_DONE,   SHUTTING_DOWN,  START_LOGGING,   STOP_LOGGING,
                               START_MONITORING,   STOP_MONITORING,   UPLOADING_SETTINGS,   UPLOAD_DONE } ;

      /// <summary>
      /// Phases of a data download. The collection thread and MonitorListener write them into
      /// _collectionStatus, and the timer compares each against _prevCollectStatus so it reacts
      /// once per change. DONE, FAILED, TIME_OUT and CANCELLED all end the collection through
      /// CollectionCleanUp.
      /// </summary>
      private enum CollectionStatii { DONE, CANCELLED, FAILED, INITIALIZING, READING_DATA, RUNNING, SAVING_DATA, TIME_OUT };

      /// <summary>
      /// These fields are static, so the nested MonitorListener reads and writes them directly.
      /// _collectionStatus is written by worker and listener threads and read by the timer.
      /// _prevCollectStatus is written only by the timer and holds the phase it last acted on.
      /// </summary>
      private static CollectionStatii _collectionStatus = CollectionStatii.DONE;
      private static CollectionStatii _prevCollectStatus = CollectionStatii.DONE;
      /// <summary>
      /// Set together with FAILED. When it is non-empty, the timer shows it in place of the generic
      /// failure text.
      /// </summary>
      private static string _collectionError = "";
      /// <summary>
      /// The menu handlers fill the paths and ids on the UI thread just before starting the import
      /// or export worker that reads them. _importExportProject holds a project Id, or briefly a
      /// typed project name before the Id lookup. _exportLogger holds a datalogger Id.
      /// </summary>
      private static string _importPath = "";
      private static string _exportPath = "";
      private static string _importExportProject = "";
      private static string _exportLogger = "";
      /// <summary>
      /// Reply of one single read taken by StartMonitoring before monitoring starts. The MONITORING
      /// tick shows it in the panel when it is not empty, so the display has values before the
      /// first monitor message arrives.
      /// </summary>
      private static string _initialRead = "";
      /// <summary>
      /// True from the Collect click until CollectionCleanUp. MonitorCollection loops while it is
      /// set, and the listener handles collection messages only while it is set.
      /// </summary>
      private static bool _collectingData = false;
      /// <summary>
      /// The logging and monitoring handlers read these flags to decide between start and stop. The
      /// worker threads and the timer set them from the device results.
      /// </summary>
      private static bool _loggingEnabled = false;
      private static bool _monitoringEnabled = false;
      /// <summary>
      /// DateTime.Now.Ticks (100-nanosecond units) of the last sign of life during a collection.
      /// Every read and write of it happens under _monitorMutex.
      /// </summary>
      private static long _collectionStartTime = 0;
      /// <summary>
      /// _arrays is the array count returned when a download starts. It becomes the progress bar
      /// maximum and the number in the Reading n Arrays text.
      /// </summary>
      private static int _arrays = 0;
      private static int _progress = 0;
      private static statii _status = statii.NONE;

      /// <summary>
      /// Drives all status updates. It is a Windows Forms timer, so its ticks run on the UI thread.
      /// Initialize sets the 1000 ms interval, and the command handlers enable it when they start
      /// work.
      /// </summary>
      private static System.Windows.Forms.Timer _timer1 = new System.Windows.Forms.Timer();

      /// <summary>
      /// The monitoring panel, created by the MONITORING tick and set back to null by the LOGGING
      /// tick once monitoring is off. The listener pushes readings into it only while it is not
      /// null and monitoring is on.
      /// </summary>
      private static Monitor _monitorPanel = null;
      /// <summary>
      /// Guards only _collectionStartTime, which the listener refreshes and MonitorCollection
      /// reads.
      /// </summary>
      private static Mutex _monitorMutex = new Mutex();

      /// <summary>
      /// Connection listener that ProcessDataCollectionRequest registers under the name collecting
      /// and StartMonitoring registers under the name monitoring. The form's static flags, not the
      /// registration name, decide whether a message is treated as a monitor reading, a collection
      /// message, or both.
      /// </summary>
      internal class MonitorListener : IConnectionListener
      {
         /// <summary>
         /// Logger that collection lines are passed to. Monitor readings are converted by
         /// Navigator.CurrentDataLogger instead.
         /// </summary>
         DataLogger _myLogger = null;
         public MonitorListener( DataLogger me2 )
               {
            _myLogger = me2;
               }
         #region IConnectionListener Members

         public void onConnectionOpen(string connectionId)  {   }

         public void onConnectionClosed(string connectionId)   {   }

         /// <summary>
         /// Handles one device message. While monitoring, it converts the text into a data array
         /// for the panel. While collecting, it treats the text as a protocol keyword or a data
         /// line. The keyword messages and accepted data lines refresh _collectionStartTime, which
         /// keeps the watchdog in MonitorCollection from timing out.
         /// </summary>
         public void onMessageReceived(string message)
               {
            #region MONITORING
            if( _monitoringEnabled && null != _monitorPanel )
                  {
               string tMessage = message;                                           // Caused by "ECHO 26d" result  
               // Cuts the text at the first star, so 12.5,13.1*7 becomes 12.5,13.1. The trimmed
               // text also replaces message, so the collection branch below sees the same text.
               if( tMessage.Contains("*") )
                     {
                  tMessage = tMessage.Substring( 0, tMessage.IndexOf("*") );
                  message = tMessage;
                     }

               // When monitoring is on, a message that begins with a star is cut to empty and the
               // handler returns here. The star case below therefore runs only while monitoring is
               // off.
               if( "" == message )
                  return;

               // Get the list of arrays.  If the received array is there - yippee!  If not, transform the values to one NEW data array.
                  DataLogger curLogger = Caltetix.Controller.Navigator.CurrentDataLogger;   
               // The panel shows the converted array immediately; this runs on whichever thread
               // delivered the message.
               _monitorPanel.UpdateValues(curLogger.convertMessageToDataArrayForStorage( message ) );
                  } // onMonitoringUpdateEvent
               #endregion
            #region DATA COLLECTION
            // Collection messages are handled only between the Collect click and
            // CollectionCleanUp.
            if(_collectingData )
                  {
               Program.Log.Debug("COLLECTING_DATA: " + message );

               switch( message )
               {
               // Each READING_DATA message bumps _progress. The timer copies that count onto the
               // progress bar while the phase stays READING_DATA.
               case "READING_DATA":
                  _monitorMutex.WaitOne();
                  _collectionStartTime = DateTime.Now.Ticks;  
                  _monitorMutex.ReleaseMutex();

                  MainForm._progress ++;
                  MainForm._collectionStatus = CollectionStatii.READING_DATA;
                  break;               
               // Starting the saving phase restarts the counter at 0, so the bar refills as parsed
               // lines are saved.
               case "PARSING_DATA":
                  _monitorMutex.WaitOne();
                  _collectionStartTime = DateTime.Now.Ticks;  
                  _monitorMutex.ReleaseMutex();

                  MainForm._progress = 0;
                  MainForm._collectionStatus = CollectionStatii.SAVING_DATA;
                  break;
               // Finalizes the logger's collection and reports DONE. The next tick then runs
               // CollectionCleanUp.
               case "COLLECTING_DONE":
                  FinalizeCollection();
                  MainForm._collectionStatus = CollectionStatii.DONE;
                  break;            
               // A bare star only refreshes the watchdog timestamp.
               case "*":   // New Array?
                  _monitorMutex.WaitOne();
                  _collectionStartTime = DateTime.Now.Ticks;  
                  _monitorMutex.ReleaseMutex();
                  break;
               default:
                  // Without a logger a data line cannot be stored, so the message is dropped.
                  if( null == _myLogger )   
                     return;
                
                  // sanity check
                  if( message.Contains(",") || message.Contains("MS:") ) 
                        {
                     _monitorMutex.WaitOne();
                     _collectionStartTime = DateTime.Now.Ticks;  
                     _monitorMutex.ReleaseMutex();

                     // Only lines containing a comma or MS: reach collectData; any other text is
                     // ignored and does not refresh the timestamp. A negative result records an
                     // error text and FAILED, and a positive result finalizes the collection.
                     int result = _myLogger.collectData( message ); 
                     if( 0 != result )  
            { 
                        if( result < 0 ) 
                       {
                           Program.Log.Debug("Problem in 'collectData()'");
                           MainForm._collectionError = "Problem collecting data"; 
                          MainForm._collectionStatus = MainForm.CollectionStatii.FAILED; 
                        }
                        else
                        { 
                          MainForm._collectionStatus = MainForm.CollectionStatii.DONE; 
                          FinalizeCollection(); 
                        } 
                  } // No id created
                  
                  // Each accepted data line counts toward the progress bar.
                  MainForm._progress ++;
                  MainForm._collectionStatus = MainForm.CollectionStatii.SAVING_DATA;
                        }
                  break;
               } // MESSAGE switch
                  } // Listener != NULL
               #endregion     // DATA COLLECTION           
               }  // MessageReceived
         #endregion

         /// <summary>
         /// Closes the logger's collection and stores the user position only when
         /// finalizeDataCollection returns true.
         /// </summary>
         private void FinalizeCollection()
               {
            if( _myLogger.finalizeDataCollection( false ) ) // Do not cancel the last part of sequence if logger is empty.
                  {
                _myLogger.saveUserPosition(); // Not a valid operation in "Last n" mode.
                  }
               }
            } // MonitorListener

      private System.Windows.Forms.MainMenu menuStrip1;
      private System.Windows.Forms.MenuItem fileToolStripMenuItem;
      private System.Windows.Forms.MenuItem menuMenuItems;
      private System.Windows.Forms.Timer timer1;
      private System.Windows.Forms.Label statusLabel;
      private System.Windows.Forms.MenuItem aboutToolStripMenuItem;
      private System.Windows.Forms.MenuItem menuTermWindow;
      private System.Windows.Forms.MenuItem menuItem1;
      private System.Windows.Forms.MenuItem menuPrevWindow;
      private System.Windows.Forms.MenuItem viewDataFileMenuItem;
      private System.Windows.Forms.MenuItem dataloggerMenuItem;
      private System.Windows.Forms.Label statLabel2;
      private System.Windows.Forms.MenuItem projectExplorerMenu;
      private System.Windows.Forms.MenuItem settingsViewMenu;
      private System.Windows.Forms.MenuItem switchWorkspaceMenu;
      private System.Windows.Forms.MenuItem connectToDeviceToolStripMenuItem;
      private System.Windows.Forms.MenuItem loggingMenuItem;
      private System.Windows.Forms.MenuItem monitoringMenuItem;
      private System.Windows.Forms.MenuItem zeroReadingMenuItem;
      private System.Windows.Forms.MenuItem setTimeMenuItem;
      private System.Windows.Forms.MenuItem resetMemoryMenuItem;
      private System.Windows.Forms.MenuItem menuItem4;
      private System.Windows.Forms.MenuItem menuItem2;
      private System.Windows.Forms.MenuItem uploadSettingsMenu;
      private System.Windows.Forms.MenuItem exitToolStripMenuItem;
      private System.Windows.Forms.MenuItem menuItemImport;
      private System.Windows.Forms.MenuItem menuItemImportDataLogger;
      private System.Windows.Forms.MenuItem menuItemImportProject;
      private System.Windows.Forms.MenuItem menuItem3;
      private System.Windows.Forms.MenuItem menuDeleteProject;
      private System.Windows.Forms.MenuItem menuDeleteLogger;
      private System.Windows.Forms.MenuItem menuItemExport;
      private System.Windows.Forms.MenuItem menuItemExportDataFile;
      private System.Windows.Forms.MenuItem menuItemExportDataLogger;
      private System.Windows.Forms.MenuItem menuItemExportProject;
      /// <summary>
      /// progressBar1 and statusBar2 occupy the same spot. The strip shows text such as CONNECTED
      /// |  LOGGING, and the two controls swap visibility during a collection.
      /// </summary>
      private System.Windows.Forms.ProgressBar progressBar1;
      private System.Windows.Forms.TextBox statusBar2;
      private System.ComponentModel.IContainer components = null;

      #region IMAGES
      #endregion  //IMAGES
      #region TEXT
      /// <summary>
      /// Text inserted right after the version number in the About box.
      /// </summary>
      private string _strBeta = "";
      #endregion  //TEXT

      /// <summary>
      /// Captions of the six Datalogger submenu entries, indexed by the MNU_ constants. The timer
      /// edits entries such as connect/disconnect and start/stop, and RefreshLoggerSubMenuItems
      /// rebuilds the submenu from them, so the order must match the handler order in that method.
      /// </summary>
      private string[] _loggerMenuText = 
            { 
         "Connect To Device", "Start Logging", "Start Monitoring", "Perform Zero Reading", "Set Time", "Reset Memory",
         };
      
      /// <summary>
      /// Set by the CONNECTED, LOGGING and MONITORING ticks and cleared on DISCONNECTED or a failed
      /// connect. UploadSettings does nothing but show a message while it is false.
      /// </summary>
      private bool _deviceConnected = false;

      #region CONSTANTS
      /// <summary>
      /// Indexes into _buttonSpaces, left to right.
      /// </summary>
      private const int  BTN_CONNECT = 0, BTN_LOG = 1, BTN_MONITOR = 2, BTN_COLLECT = 3;
      /// <summary>
      /// True between a press and a release on the drop-down, so MouseMove highlights only while
      /// the pointer is held down.
      /// </summary>
      private bool  _mouseDown = false;

      /// <summary>
      /// Positions in _loggerMenuText and in the rebuilt Datalogger submenu.
      /// </summary>
      private const int MNU_CONNECT = 0, MNU_LOGGING = 1, MNU_MONITOR = 2, MNU_ZERO_RD = 3, MNU_SETTIME = 4, MNU_RST_MEM = 5;

      private const string ADD_PROJECT = "Add Project";
      private const string ADD_DATALOGGER = "Add Datalogger";
      private const string ADD_SENSOR = "Add Sensor";

      /// <summary>
      /// FindMenuForEnabDisab compares these captions against the submenu entries, so they must
      /// stay equal to the texts in _loggerMenuText.
      /// </summary>
      private const string CONNECT = "Connect To Device";
      private const string DISCONNECT = "Disconnect From Device";
      private const string LOGGING_START = "Start Logging";
      private const string LOGGING_STOP = "Stop Logging";
      private const string START_MONITORING = "Start Monitoring";
      private const string STOP_MONITORING = "Stop Monitoring";
      private const string ZERO_READ = "Perform Zero Reading";
      private const string SET_TIME = "Set Time";
      private const string RESET_MEMORY = "Reset Memory";
      #endregion

      private int  _pad = 10;
      /// <summary>
      /// Slot width per button. CreateButtons fills all four with an equal share of the form width,
      /// and AlignButtons centres each button in its slot.
      /// </summary>
      private int[]  _buttonSpaces = new int[4];

      char  [] _trimChars = { ' ', '\r', '\t', '\n', '*' };

   
      /// <summary>
      /// The status the timer handled on its previous tick. When it equals _status the operation is
      /// still running, so most cases just add a dot. When it differs, the case does its one-time
      /// work.
      /// </summary>
      private statii  _previousStatus = statii.NONE;
      #region GUI ELEMS
      /// <summary>
      /// The current settings panel. Each Display call replaces it with a new one.
      /// borderedPanel1_Click, the settings-type handler and Previous Panel remove and dispose the
      /// old panel before calling a Display method.
      /// </summary>
      private BelveLio.BorderedPanel _borderedPanel1 = null;
      private ProjectExplorer      _projectExplorer = null;
      private System.Windows.Forms.Label _explorerTitle = null;
      private System.Windows.Forms.UserControl _dropDown = null;
      private BelveLio.ImageButton   _collectMe = null;
      private BelveLio.ImageButton   _connectMe = null;
      private BelveLio.ImageButton   _logMe = null;
      private BelveLio.ImageButton   _monitorMe = null;
      #endregion

      public ProjectExplorer ProjectExplorer
      {
         get
         {          return _projectExplorer;      } 
      }
      /// <summary>
      /// Writes the text into both the label and its Tag.
      /// </summary>
      public string  StatusLabel1
      {
         set 
         {
            statusLabel.Text = value;
            statusLabel.Tag = value;            
         }
      } /* ---------------------------------------------------------------------------- */

      public string  StatusLabel2
      {
         set    {  statLabel2.Text = value;   } 
      } /* ---------------------------------------------------------------------------- */

      /// <summary>
      /// Enables or greys out the Datalogger submenu, the View Data File item and the Connect
      /// button, and swaps the button image to match. The Display methods turn it on for datalogger
      /// and sensor panels and off for project and workspace panels.
      /// </summary>
      public bool DeviceConnectMenuEnable
      {
         set 
         { 
            dataloggerMenuItem.Enabled = value;
            viewDataFileMenuItem.Enabled = value;
            _connectMe.Enabled = value;
            if( value )
                  _connectMe.Image = Caltetix.Properties.Resources.IMG_CONNECT_BIG;
            else
                  _connectMe.Image = Caltetix.Properties.Resources.IMG_CONNECT_DISAB_BIG;
            _connectMe.Invalidate();
         } 
      } /* ---------------------------------------------------------------------------- */

      public bool DeleteLoggerEnabDisab
      {
         set {  menuDeleteLogger.Enabled = value;   } 
      } /* ---------------------------------------------------------------------------- */
      public bool DeleteProjectEnabDisab
      {
         set {  menuDeleteProject.Enabled = value;   } 
      } /* ---------------------------------------------------------------------------- */

      #region CONTROLS & OBJECTS

      // Configuration variables
      private string                               _currentlyDisplaying =  "";
      private string                               _connectedTo = "";

      /// <summary>
      /// Section names offered by the panel's section selector. The chosen text comes back through
      /// SettingsTypeChangedEvent as the settingsType and is matched against the case labels in
      /// DisplayDataloggerSettings and DisplaySensorSettings, so the strings must stay identical.
      /// </summary>
      private string[]                             _loggerTypes = { "General Info", "Memory Format", "Intervals", "Connection", "Data Collection" };
      private string[]                             _sensorTypes = { "General Info", "Unit Conversion", "Temperature Correction" };

      /// <summary>
      /// Child lists last used to fill a panel's name list.
      /// </summary>
      private ProjectConfig[]                      _projects = null;
      private List<DataLoggerConfig>               _loggers = null;
      private List<SensorConfig>                   _sensors = null;

      private List<Caltetix.Model.Array.ArrayDataModel>  arrayDataModels = new List<Caltetix.Model.Array.ArrayDataModel> (16); // Allow up to 16 channels, don't want to size this yet. 

      /// <summary>
      /// Results of the import workers. Each is written before the matching done status, so the
      /// done tick sees it and selects it in the rebuilt tree; a null result skips that selection.
      /// </summary>
      private ProjectConfig                        _importedProjectCfg = null;
      private DataLoggerConfig                     _importedLoggerCfg = null;
      private System.Windows.Forms.Timer           _oneShotInvoke = new System.Windows.Forms.Timer();

      private DataLogger                           _currentDataLogger = null;           // Only used during "connect" because instances are "static" and created in "Program"

      /// <summary>
      /// Worker for the current command. Connect, disconnect, collect, upload, logging start/stop
      /// and import/export store their thread here. Stopping monitoring uses a separate local
      /// thread.
      /// </summary>
      private Thread                               _commandThread = null;
      #endregion  //CONTROLS & OBJECTS

      /// <summary>
      /// Builds the designer controls first, because Initialize sizes and places them. The resize
      /// and closing handlers are attached last.
      /// </summary>
      public   MainForm()
               {   
         int rY = ClientRectangle.Height;
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent(); 
         Initialize();
         Resize += new EventHandler( Form1_Resize );
         Closing += new CancelEventHandler( Form1_Closing );
         //
         Debug.WriteLine("Instantiated MainForm");
               } /* ---------------------------------------------------------------------------- */
      private void InitializeOrientation( Caltetix.util.Constants.Orient orientation, bool isHiRes ) {
      } /* InitializeOrientation */

      /// <summary>
      /// Lays out the form from the top down: explorer title and tree, then the four buttons half a
      /// pad below the tree, the status label below the buttons, and the status strip below that,
      /// with the progress bar on top of the strip. The label and strip are sized before
      /// CreateProjectExplorer because the tree height is computed from their heights.
      /// </summary>
      void Initialize()
            {
         // Setup timer, data model/listeners
         int deltaY = ScaleY(_pad);
         // This sets only the interval; the command handlers start the timer.
         _timer1.Interval = 1000;
         _timer1.Tick += new System.EventHandler(_timer1_Tick);
         statLabel2.Visible = false;

         int statBoxHeight = ScaleY(20);
         statusLabel.Size = new Size( ClientSize.Width - ScaleX(1),ScaleY(14) );
         statusBar2.Size = new Size( ClientSize.Width, statBoxHeight );
         progressBar1.Size = new Size( ClientSize.Width, statusBar2.Height );

         CreateProjectExplorer( Program.Instance.WorkspaceMgr.CurrentWorkspace );
         // The buttons already exist, made by CreateButtons inside CreateProjectExplorer, so this
         // call only positions them.
         AlignButtons( ScaleX(_pad), _projectExplorer.Bottom + deltaY/2 );

         statusLabel.Location = new Point( ScaleX(1), _connectMe.Bottom + deltaY/2 );
         statusBar2.Location = new Point(0,   statusLabel.Bottom + deltaY/4 + ScaleX(1) );
         // Only one of the progress bar and the status strip is visible at a time.
         progressBar1.Location = new Point( statusBar2.Left, statusBar2.Top );
         statusBar2.Visible = true;
         statusLabel.TextChanged += new EventHandler(statusLabel_TextChanged);
            
         if( null != _borderedPanel1 )
            _borderedPanel1.Visible = false;

         menuPrevWindow.Enabled = false;
         menuTermWindow.Enabled = false;
         dataloggerMenuItem.Enabled = false;

         settingsViewMenu.Enabled = true;
         projectExplorerMenu.Enabled = true;
         // Overrides the designer's checked state: the explorer is the starting view, so only its
         // menu entry is checked.
         settingsViewMenu.Checked = false;
         _projectExplorer.Visible = true;
         projectExplorerMenu.Checked = true;
         switchWorkspaceMenu.Enabled    = true;
         exitToolStripMenuItem.Enabled    = true;
         // attach event handlers
         aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
         //
         RefreshLoggerSubMenuItems( _loggerMenuText );
         // The submenu rebuild just above attaches the Click handlers that the designer items
         // lack. This call then greys out everything that needs a connection until the first
         // CONNECTED tick.
         EnableDisableLoggerFunctions( false );  // didn't work in GUIInit()
         statusLabel.Text = "";
         statusLabel.Visible = true;
         statusBar2.Visible = true;
         progressBar1.Visible = false;

         // These items are not wired by the designer, so their handlers are attached here.
         uploadSettingsMenu.Click += new EventHandler( uploadSettingsMenu_Click );
         menuItemImportDataLogger.Click += new EventHandler( menuItemImportDataLogger_Click );   
         menuItemImportProject.Click += new EventHandler( menuItemImportProject_Click );
         menuItemExport.Enabled = true;   
         menuItemExportDataLogger.Enabled = true;
         menuItemExportProject.Enabled = true;
         progressBar1.Visible = false;
         Text = "LogView Mobile";
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Replaces the Datalogger submenu with six new items captioned from menuTxt, wires each
      /// position to its handler, and copies the old items' Enabled states by position. menuTxt
      /// must have exactly six entries: fewer breaks the captioning, and more overruns the final
      /// loop. A position past the old item count starts disabled.
      /// </summary>
      void RefreshLoggerSubMenuItems( string[] menuTxt )
            {
         int i = 0;
         int count = 0;
         // Save and clear existing mainMenu1 items
         bool[] tBool = new bool[menuTxt.Length];
         // Only positions present in both the old submenu and menuTxt are copied; the rest of
         // tBool stays false.
         count = Math.Min(menuTxt.Length, dataloggerMenuItem.MenuItems.Count );
         for( int j=0; j < count; j++ )
            tBool[j] = dataloggerMenuItem.MenuItems[j].Enabled;
         dataloggerMenuItem.MenuItems.Clear();

         MenuItem m1 = new MenuItem();
         m1.Text = menuTxt[i++];
         dataloggerMenuItem.MenuItems.Add( m1 );
         m1.Click += new EventHandler(connectToDeviceToolStripMenuItem_Click );

         MenuItem m2 = new MenuItem();
         m2.Text = menuTxt[i++];
         dataloggerMenuItem.MenuItems.Add( m2 );
         m2.Click += new EventHandler(loggingMenuItem_Click);     

         MenuItem m3 = new MenuItem();
         m3.Text = menuTxt[i++];
         dataloggerMenuItem.MenuItems.Add( m3 );
         m3.Click += new EventHandler(monitoringMenuItem_Click);         

         MenuItem m4 = new MenuItem();
         m4.Text = menuTxt[i++];
         dataloggerMenuItem.MenuItems.Add( m4 );
         m4.Click += new EventHandler(zeroReadingMenuItem_Click );

         MenuItem m5 = new MenuItem();
         m5.Text = menuTxt[i++];
         dataloggerMenuItem.MenuItems.Add( m5 );
         m5.Click += new EventHandler(setTimeMenuItem_Click);  

         MenuItem m6 = new MenuItem();
         m6.Text = menuTxt[i++];
         dataloggerMenuItem.MenuItems.Add( m6 );
         m6.Click += new EventHandler(resetMemoryMenuItem_Click);
         
         for( i=0; i<menuTxt.Length; i++ )
            dataloggerMenuItem.MenuItems[i].Enabled = tBool[i];
               } /* RefreshLoggerSubMenuItems */
      /// <summary>
      /// Creates a settings panel as wide as the client area minus one pad and as tall as the
      /// Connect button's top minus one pad. For example, with ScaleY(_pad) at 10 and buttons at y
      /// 190, it is 180 high and starts at y 5. It is not added to Controls here; the Display
      /// method adds it after filling it.
      /// </summary>
      void CreateBorderedPanel( Bitmap bmp, string type, string title )
            {
         int deltaY = ScaleY(_pad);
         int deltaX = ScaleX(_pad);
         int tHeight = _connectMe.Top - deltaY;
         _borderedPanel1 = new BorderedPanel( bmp, type, false, FactorX, FactorY );
         _borderedPanel1.Title = title;

         _borderedPanel1.Size   = new Size( ClientSize.Width - deltaX, tHeight );
         _borderedPanel1.Top    = deltaY/2;
         _borderedPanel1.Left   = deltaX/2;
         _borderedPanel1.ForeColor = System.Drawing.Color.DarkBlue;
         _borderedPanel1.Dock = System.Windows.Forms.DockStyle.None;
         _borderedPanel1.ConfigParameterSelectEvent += 
               new ParameterSelectEvent( _borderedPanel1_ConfigParameterSelectEvent );

         _borderedPanel1.PadY  = ScaleY(5);     //5 for hiRes
         // PadX is the panel's own default, scaled.
         _borderedPanel1.PadX = ScaleX(_borderedPanel1.PadX);
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Only shows a message naming the picked parameter and its type; nothing is edited.
      /// </summary>
      private void _borderedPanel1_ConfigParameterSelectEvent(object sender, StatusEventArgs e)
            {
         string   type = e.Type; 
         string   name = e.Name; 
         MessageBox.Show("Edit parameter: " + name + " which contains: " + type, "Edit Parameter");
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Builds the project explorer from the workspace configuration
      /// </summary>
      private void CreateProjectExplorer( WorkspaceConfig config )
            {
         // Builds the explorer tree for the workspace with a title label above it, creates the
         // buttons, then sizes the tree to fill what the title, buttons, status label, status
         // strip and two pads leave of the client height. For example, a client height of 268 with
         // title 14, buttons 40, label 14, strip 20 and pad 10 gives 268 - (14+40+14+20+20) = 160.
         // The buttons must exist before the sizing, which is why CreateButtons is called first.
         int deltaX = ScaleX(_pad);
         int deltaY = ScaleY(_pad);
         _projectExplorer = new ProjectExplorer( config, _hiRes );
         _projectExplorer.Left = deltaX/2;
         _projectExplorer.ForeColor = System.Drawing.Color.DarkBlue;
         _projectExplorer.Visible = true;
         //
         _explorerTitle = new Label();
         _explorerTitle.Text = "Project Explorer:";
         this.Controls.Add(_projectExplorer);
         this.Controls.Add(_explorerTitle);
         _explorerTitle.TextAlign = ContentAlignment.TopCenter;
         _explorerTitle.Visible = true;
         _explorerTitle.Left = deltaX/2;
         _explorerTitle.Size = new Size( Width / 2, ScaleY(14) );
         _explorerTitle.Top = deltaY/2 ;
         //
         _projectExplorer.Top = _explorerTitle.Bottom + deltaY/4;
         CreateButtons();
         //
         _projectExplorer.Width  = ClientSize.Width - deltaX;
         _projectExplorer.Height = ClientSize.Height - ( _explorerTitle.Height + _connectMe.Height
                                        + statusLabel.Height + statusBar2.Height + (2* deltaY) );  
         } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Creates connect, log, monitor and collect buttons
      /// </summary>
      private void CreateButtons()
            {
         // Creates the four image buttons disabled with their disabled images and registers their
         // click handlers, then replaces the constructor captions with short labels (Collect keeps
         // its own). Every slot ends up as (Width - pad) / 4, for example (240 - 10) / 4 = 57,
         // which overwrites the per-button widths stored first.
         int deltaX = ScaleX(_pad);
         int deltaY = ScaleY(_pad);
         int yTop = this.ClientRectangle.Height - System.Windows.Forms.SystemInformation.MenuHeight;
         // 
         _connectMe = new ImageButton( false, "Disconnect", Caltetix.Properties.Resources.IMG_CONNECT_DISAB_BIG, FactorX, FactorY );
         this.Controls.Add( _connectMe );
         _connectMe.Visible = true;
         _connectMe.Enabled = false;
         _connectMe.Click += new EventHandler( _connectMe_Click );
         _buttonSpaces[ BTN_CONNECT ] = _connectMe.Width; 
         // 
         _logMe = new ImageButton( false, "Stop Log", Caltetix.Properties.Resources.IMG_LOGGING_DISAB, FactorX, FactorY );
         this.Controls.Add( _logMe );
         _logMe.Visible = true;
         _logMe.Enabled = false;
         _logMe.Click += new EventHandler( _logMe_Click );
         _buttonSpaces[ BTN_LOG ] = _logMe.Size.Width; 
         //
         _logMe.Background = System.Drawing.Color.White;
         // 
         _monitorMe = new ImageButton( false, "Monitor Off", Caltetix.Properties.Resources.IMG_MONITOR_DISAB, FactorX, FactorY );
         this.Controls.Add( _monitorMe );
         _monitorMe.Visible = true;
         _monitorMe.Enabled = false;
         _monitorMe.Click += new EventHandler( _monitorMe_Click  );
         _buttonSpaces[ BTN_MONITOR ] = _monitorMe.Size.Width; 
         //
         _collectMe = new ImageButton( false, "Collect", Caltetix.Properties.Resources.IMG_DWNLD_DISAB_BIG, FactorX, FactorY );
         this.Controls.Add( _collectMe );
         _collectMe.Visible = true;
         _collectMe.Enabled = false;
         _collectMe.Click += new EventHandler( _collectMe_Click  );
         _buttonSpaces[ BTN_COLLECT ] = _collectMe.Size.Width; 

         _connectMe.UpdateText( "Connect" );
         _logMe.UpdateText( "Log" );
         _monitorMe.UpdateText( "Monitor" );
         int space = ( Width - deltaX ) / 4;
         for( int i=0; i<4; i++ )
            _buttonSpaces[i] = space;      
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Places the buttons left to right in consecutive slots starting at padX, each centred in
      /// its slot at height btnTop. For example, with padX 10, slots of 57 and 40-pixel buttons,
      /// Connect sits at x 18, Log at 75, Monitor at 132 and Collect at 189.
      /// </summary>
      private void AlignButtons( int padX, int btnTop  )
            {
         int nextW = padX;
         _connectMe.Location = new System.Drawing.Point( nextW + ((_buttonSpaces[BTN_CONNECT] - _connectMe.Width)/2),
                              btnTop ); 
         nextW += _buttonSpaces[BTN_CONNECT];
         _logMe.Location = new System.Drawing.Point( nextW + ((_buttonSpaces[BTN_LOG] - _logMe.Width)/2), 
                              btnTop ); 
         nextW += _buttonSpaces[BTN_LOG];
         _monitorMe.Location = new System.Drawing.Point( nextW + ((_buttonSpaces[BTN_MONITOR] - _monitorMe.Width)/2),
                              btnTop ); 
         nextW += _buttonSpaces[BTN_MONITOR];
         _collectMe.Location = new System.Drawing.Point( nextW + ((_buttonSpaces[BTN_COLLECT] - _collectMe.Width)/2),
                              btnTop ); 
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Starts a download. It sets COLLECTING, INITIALIZING and the collecting flag, enables the
      /// timer, swaps the strip for the progress bar, and runs ProcessDataCollectionRequest on a
      /// new command thread. CheckCommandThread first waits for any earlier command, and the timer
      /// cannot tick during that wait, so the first tick already sees the new collection.
      /// </summary>
      private void _collectMe_Click(object sender, System.EventArgs e)
            {
         _status = statii.COLLECTING;
         _collectionStatus = CollectionStatii.INITIALIZING;

         _collectingData = true;
         _timer1.Enabled = true;

         CheckCommandThread();         

         statusBar2.Visible = false;
         progressBar1.Visible = true;

         _commandThread = new Thread( new ThreadStart( ProcessDataCollectionRequest ) );
         _commandThread.Start();   
               } /* _collectMe_Click */
      /// <summary>
      /// The Connect button and the menu entry share one connect/disconnect toggle.
      /// </summary>
      private void _connectMe_Click(object sender, System.EventArgs e)
            {
         ConnectDisconnectLogger();
               } /* _connectMe_Click */

      private void _contextMenu_Click(object sender, System.EventArgs e)
            {

               } /* _contextMenu_Click */

      /// <summary>
      /// The Log and Monitor buttons reuse the menu handlers, so both paths share one start/stop
      /// toggle.
      /// </summary>
      private void _logMe_Click(object sender, System.EventArgs e)
            {
         loggingMenuItem_Click( loggingMenuItem, new EventArgs() );
               } /* _logMe_Click */
      private void _monitorMe_Click(object sender, System.EventArgs e)
            {
         monitoringMenuItem_Click( monitoringMenuItem, new EventArgs() );
               } /* _monitorMe_Click */

      /// <summary>
      /// While the pointer is held down, highlights the drop-down control under it and resets all
      /// the others.
      /// </summary>
      private void dropDown_MouseMove(object sender, MouseEventArgs e)
            {
         if( _mouseDown )
                  {
            Point p = new Point(e.X, e.Y);
            foreach (Control ctrl in _dropDown.Controls)   
                     {
               if (ctrl.Bounds.Contains(p))
                     {
                  ctrl.BackColor = SystemColors.Highlight;  
                     }
               else     
                  ctrl.BackColor = SystemColors.Menu; 
                     } 
                  }
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Highlights the control under the press point and starts the drag state.
      /// </summary>
      private void dropDown_MouseDown(object sender, MouseEventArgs e)
            {
         Point p = new Point(e.X, e.Y);

         _mouseDown = true;
         foreach (Control ctrl in _dropDown.Controls)   
               {
            if (ctrl.Bounds.Contains(p)) 
                  {
               ctrl.BackColor = SystemColors.Highlight;  
               break;
                  }
               }
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// On release, runs the add dialog for the control under the pointer and hides the drop-down.
      /// The new item is added below the current tree selection. Adding a datalogger casts the
      /// selected node's Tag to ProjectConfig, and adding a sensor casts it to DataLoggerConfig, so
      /// any other selection throws.
      /// </summary>
      private void dropDown_MouseUp(object sender, MouseEventArgs e)
            {
         Point p = new Point(e.X, e.Y);
         Control ctrlSelected = null;    
         TreeNode node = null;

         _mouseDown = false;
         foreach (Control ctrl in _dropDown.Controls)   
               {
            if (ctrl.Bounds.Contains(p)) 
                  {
               ctrlSelected = ctrl; 
               break;
                  }
               }
         if( null != ctrlSelected ) 
               {
            ctrlSelected.BackColor = SystemColors.Menu;
            string str = ctrlSelected.Text;
            switch( str )
                  {
            case ADD_PROJECT:
                     {
                        ProjectPropertiesDialog project = 
                              new ProjectPropertiesDialog( _projectExplorer.CurrentNodeSelection ); 
                        project.ShowDialog();
                        Visible = true;
                     }
               break;
            case ADD_DATALOGGER:
                  {
                     node = _projectExplorer.CurrentNodeSelection;
                     DataLoggerPropertiesDialog logger = 
                           new DataLoggerPropertiesDialog( node, (ProjectConfig)node.Tag );
                     logger.ShowDialog();
                     Visible = true;
                         }
               break;
            case ADD_SENSOR:
               {
                  node = _projectExplorer.CurrentNodeSelection;
                  SensorPropertiesDialog sensor = 
                        new SensorPropertiesDialog( node, (DataLoggerConfig)node.Tag );
                  sensor.ShowDialog();
                  Visible = true;
                  }
               break;
            default:                break;
                    }
                  }
         _dropDown.Visible = false;        
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Displays the settings for a dataloggerConfig object.  
      /// </summary>
      private void DisplayDataloggerSettings( string settingsType  )
         {
         // Fills a new panel with one settings section of the current datalogger, chosen by
         // settingsType. An unknown section leaves only the title. The panel grows if the section
         // is taller than its body, and is then added to the form. With no datalogger selected,
         // only the status label changes.
         int deltaY = 0;
         if( null == _projectExplorer.CurrentLoggerConfig )
            statusLabel.Text = " No datalogger defined! ";
         else
         {
            DataLoggerConfig logger = _projectExplorer.CurrentLoggerConfig;

            CreateBorderedPanel( Caltetix.Properties.Resources.IMG_SENSOR, "Datalogger", "Datalogger Settings:" );
            switch( settingsType )
               {
            case "General Info":
               deltaY = LoggerGeneralSettings( logger );
               break;
            case "Memory Format":
               deltaY = LoggerMemFormatSettings( logger );
               break;
            case "Intervals":
               deltaY = LoggerIntervalsSettings( logger );
               break;
            case "Connection":
               deltaY = LoggerConnectSettings( logger );
               break;
            case "Data Collection":
               deltaY = LoggerDataCollectionsSettings( logger );
                   break;
            default:
               break;
            }  // case statement

            // deltaY is the content height reported by the last field added. For example, a
            // 150-high panel with a 20-pixel title has a body of 130; content of 170 grows the
            // panel to 190 and realigns it.
            if( deltaY > _borderedPanel1.Height - _borderedPanel1.TitleHeight )
            {
               _borderedPanel1.Height = deltaY + _borderedPanel1.TitleHeight;
               _borderedPanel1.Realign();
            }
            //
            _borderedPanel1.SettingsTypeChangedEvent += new ComboSelectionChangedEvent( _borderedPanel1_SettingsTypeChangedEvent );
            this.Controls.Add( _borderedPanel1 );
            _currentlyDisplaying = "Datalogger";
            DeviceConnectMenuEnable = true;
            this.Invalidate();
               }
      }   /* DisplayDataloggerSettings */
      /// <summary>
      /// Adds the identity fields, the section selector and the sensor name list, and returns the
      /// height reported for the list. The list is clickable only when there is at least one
      /// sensor; a click opens that sensor's panel through borderedPanel1_Click.
      /// </summary>
      private int LoggerGeneralSettings( DataLoggerConfig logger )
            {
         int deltaY = 0;
         int j = 0;
         _borderedPanel1.Title = "Datalogger General Settings: ";
         _borderedPanel1.AddStatusField("ID:", logger.Id, false );
         _borderedPanel1.AddStatusField("Name:", logger.Name, false );
         // The enum value indexes DataLoggerModel.types, so the enum and the array must stay in
         // step; the same holds for the Names and _units lookups below.
         _borderedPanel1.AddStatusField("Model:", DataLoggerModel.types[ (int)logger.Model ], false );
         _borderedPanel1.AddStatusField("Description:", logger.Description, true );
         _borderedPanel1.AddStatusField("Created:", logger.DateCreated, false); 
         _borderedPanel1.AddStatusField("Settings:", _loggerTypes,  "General Info" ); 
         _sensors = logger.getSensorList();
         string[]  tSensors = new string[ _sensors.Count ];
         foreach( SensorConfig sensor in _sensors ) 
            tSensors[j++] = sensor.Name;
         deltaY = _borderedPanel1.AddStatusField("Sensors:",tSensors, true);
         if( tSensors.Length > 0 )
            _borderedPanel1.ConfigObjectSelectEvent += new ObjectSelectEvent( borderedPanel1_Click );
         return deltaY;
               } /* LoggerGeneralSettings */
      /// <summary>
      /// Each section method returns the height reported by its last field, the section selector.
      /// </summary>
      private int LoggerMemFormatSettings( DataLoggerConfig logger )
      {
         int deltaY = 0;
         _borderedPanel1.Title = "Datalogger (" + logger.Name + ") Settings: ";
         _borderedPanel1.AddStatusField("Total Readings:", TotalReadings.getLoggerSetting( logger.TotalReadingsType ), false );
         _borderedPanel1.AddStatusField("Memory Wrapping:", logger.IsMemoryWrappingEnabled ? "Enabled" : "Disabled", false);
         _borderedPanel1.AddStatusField("Date Format:", logger.DateFormatType.ToString(), false);
         _borderedPanel1.AddStatusField("Time Format:", logger.TimeFormatType.ToString(), false);
         deltaY = _borderedPanel1.AddStatusField("Settings:", _loggerTypes,  "Memory Format" ); 
         return deltaY;
      }  
      /// <summary>
      /// Single-interval mode shows one length. Otherwise each logarithmic interval gets its own
      /// row, numbered from 1. Start and stop times show None when disabled.
      /// </summary>
      private int LoggerIntervalsSettings( DataLoggerConfig logger )
      {
         int deltaY = 0;
         _borderedPanel1.Title = "Datalogger (" + logger.Name + ") Settings: ";
         if( logger.IsSingleIntervalEnabled )
            _borderedPanel1.AddStatusField("Interval Length:", logger.IntervalLength.ToString(), false);
         else  // isMultiInterval
         {
            _borderedPanel1.AddStatusField("Log Intervals:", "Length , Iterations", false );
            List<LogarithmicInterval> intervals = logger.LogarithmicIntervals;
            int i=1;
            foreach( LogarithmicInterval interval in intervals )
            {
               string txt = string.Format( "Log Interval #{0}:", i++ );
               _borderedPanel1.AddStatusField(txt, interval.ToString(), false);
            }
         }
         if( logger.IsStartTimeEnabled )
            _borderedPanel1.AddStatusField("Start Time:", logger.StartTime, false);
         else
            _borderedPanel1.AddStatusField("Start Time:", "None", false);
         if( logger.IsStopTimeEnabled )
            _borderedPanel1.AddStatusField("Stop Time:", logger.StopTime, false);
         else
            _borderedPanel1.AddStatusField("Stop Time:", "None", false);
         deltaY = _borderedPanel1.AddStatusField("Settings:", _loggerTypes,  "Intervals" ); 
         return deltaY;
      }  
      /// <summary>
      /// Shows only the fields for the connection type: port and baud rate for serial (plus network
      /// address when enabled), port, baud rate and phone number for modem, and port and IP for
      /// network. Any other type adds only the section selector.
      /// </summary>
      private int LoggerConnectSettings( DataLoggerConfig logger )
      {
         int deltaY = 0;
         string connType = "";
         string connPort = "";
         string connRate = "";
         string connNumber = "";
         string connIp = "";
         string connNetAddr = "";
         _borderedPanel1.Title = "Datalogger (" + logger.Name + ") Settings: ";
         switch( logger.ConnType )
         {
         case ConnectionType.SERIAL_PORT_CONNECTION:
            connType = "Serial Direct";
            connPort = logger.ConnDirectPort;
            connRate = logger.ConnDirectBaudRate.ToString();
            _borderedPanel1.AddStatusField("Connection:", connType, false);
            _borderedPanel1.AddStatusField("Port:", connPort, false);
            _borderedPanel1.AddStatusField("Baud Rate:", connRate, false);
            if( logger.IsNetworkAddressEnabled )
            {
               connNetAddr = logger.ConnNetworkAddress.ToString();
               _borderedPanel1.AddStatusField("Network:", "Enabled", false);
               _borderedPanel1.AddStatusField("Network Address:", connNetAddr, false);
            }
            break;
         case ConnectionType.MODEM_CONNECTION:
            connType = "Modem";
            connPort = logger.ConnModemPort;
            connRate = logger.ConnModemBaudRate.ToString();
            connNumber = logger.ConnModemNumber;
            _borderedPanel1.AddStatusField("Connection:", connType, false);
            _borderedPanel1.AddStatusField("Port:", connPort, false);
            _borderedPanel1.AddStatusField("Baud Rate:", connRate, false);
            _borderedPanel1.AddStatusField("Phone Number:", connNumber, false);
            break;
         case ConnectionType.NETWORK_CONNECTION:
            connType = "Network";
            connPort = logger.ConnNetworkPort.ToString();
            connIp = logger.ConnNetworkIp;
            _borderedPanel1.AddStatusField("Connection:", connType, false);
            _borderedPanel1.AddStatusField("Port:", connPort, false);
            _borderedPanel1.AddStatusField("IP Address:", connIp, false);
            break;
         default:
            break;
         }  // switch

         deltaY = _borderedPanel1.AddStatusField("Settings:", _loggerTypes,  "Connection" ); 
         return deltaY;
      }  // LoggerConnectSettings
      /// <summary>
      /// The collection and file-mode enum values index their Names arrays.
      /// </summary>
      private int LoggerDataCollectionsSettings( DataLoggerConfig logger )
      {
         int deltaY = 0;
         _borderedPanel1.Title = "Datalogger (" + logger.Name + ") Settings: ";
         _borderedPanel1.AddStatusField("Collecting:", DataCollection.Names[ (int)logger.DataCollectionType ], false);
         _borderedPanel1.AddStatusField("File Mode:", DataFileMode.Names[ (int)logger.DataFileModeType ], false);
         _borderedPanel1.AddStatusField("File Name:", logger.DataFileName, false );
         deltaY = _borderedPanel1.AddStatusField("Settings:", _loggerTypes,  "Data Collection" ); 
         return deltaY;
      }  
      /// <summary>
      /// Displays the settings for a project object. 
      /// </summary>
      private void DisplayProjectSettings( )      
      {
         // Shows the current project's fields and its datalogger names; clicking a name opens that
         // logger's panel. This panel has no section selector, and it turns the device controls
         // off.
         int j = 0;
         int deltaY = 0;
         if( null == _projectExplorer.CurrentProjectConfig )  
            statusLabel.Text = " No projects defined! ";
         else
         {
            ProjectConfig project = _projectExplorer.CurrentProjectConfig;

            _borderedPanel1 = null;
            CreateBorderedPanel( Caltetix.Properties.Resources.IMG_DATALOGGER, "Project", "Project Settings:" );
            _borderedPanel1.AddStatusField("ID:", project.Id, false);
            _borderedPanel1.AddStatusField("Name:", project.Name, false);
            _borderedPanel1.AddStatusField("Description:", project.Description, true );
            _borderedPanel1.AddStatusField("Created:", project.DateCreated, false); 
            _borderedPanel1.AddStatusField("Location:", project.FullPath, false);

            _loggers = project.getDataLoggers();
            string[]  tLoggers = new string[ _loggers.Count ];
            foreach( DataLoggerConfig logger in _loggers ) 
               tLoggers[j++] = logger.Name; 

            deltaY = _borderedPanel1.AddStatusField("Dataloggers:", tLoggers, true);
         if( deltaY > _borderedPanel1.Height - _borderedPanel1.TitleHeight )
         {
            _borderedPanel1.Height = deltaY + _borderedPanel1.TitleHeight;
            _borderedPanel1.Realign();
         }
            _borderedPanel1.ConfigObjectSelectEvent += new ObjectSelectEvent( borderedPanel1_Click );

            this.Controls.Add( _borderedPanel1 );
            _currentlyDisplaying = "Project";
            DeviceConnectMenuEnable = false;
            this.Invalidate();

            if( null == _borderedPanel1 )  
            {
               statusLabel.Text = " Project " + project.Name + " not found!";
               DisplayWorkspaceSettings();
            } 
         }
      }   /* DisplayProjectSettings */
      /// <summary>
      /// Displays the settings for a sensorConfig object.
      /// </summary>
      private void DisplaySensorSettings( string settingsType )
      {
         // Same pattern as the datalogger panel, for the current sensor's sections.
         int deltaY = 0;
         if( null == _projectExplorer.CurrentSensorConfig )  
            statusLabel.Text = " No sensors defined! ";
         else
         {
            SensorConfig sensor = _projectExplorer.CurrentSensorConfig;
            
            // Sensor panels are created without an image.
            CreateBorderedPanel( null, "Sensor", "Sensor Settings:" );
            switch( settingsType )
               {
            case "General Info":
               deltaY = SensorGeneralSettings( sensor );
               break;
            case "Temperature Correction":
               deltaY = SensorTemperatureSettings( sensor );
               break;
            case "Unit Conversion":
               deltaY = SensorUnitConversionSettings( sensor );
               break;
            default:
               break;
               }

            if( deltaY > _borderedPanel1.Height - _borderedPanel1.TitleHeight )
            {
               _borderedPanel1.Height = deltaY + _borderedPanel1.TitleHeight;
               _borderedPanel1.Realign();
            }

            _borderedPanel1.SettingsTypeChangedEvent += new ComboSelectionChangedEvent( _borderedPanel1_SettingsTypeChangedEvent );

            this.Controls.Add( _borderedPanel1 );
            _currentlyDisplaying = "Sensor";
            DeviceConnectMenuEnable = true;
            this.Invalidate();
         }
      }   // DisplaySensorSettings
      private int SensorGeneralSettings( SensorConfig sensor )
      {
         int deltaY = 0;
         _borderedPanel1.Title = "Sensor General Settings: ";
         _borderedPanel1.AddStatusField("ID:", sensor.Id, false);
         _borderedPanel1.AddStatusField("Name:", sensor.Name, false);
         _borderedPanel1.AddStatusField("Description:", sensor.Description, true );
         _borderedPanel1.AddStatusField("Model:", SensorModel.Models[ (int)sensor.Model ], true);
         _borderedPanel1.AddStatusField("Type:", SensorModel._typeNames[ (int)sensor.Type ], true);
         _borderedPanel1.AddStatusField("Created:", sensor.DateCreated, false); 
         deltaY = _borderedPanel1.AddStatusField("Settings Type:", _sensorTypes,  "General Info" ); 
         return deltaY;
      }   // SensorGeneralSettings
      private int SensorTemperatureSettings( SensorConfig sensor )
      {
         int deltaY = 0;
         _borderedPanel1.Title = "Sensor (" + sensor.Name + ") Settings: ";
         _borderedPanel1.AddStatusField("Temperature Correction:", sensor.IsApplyTempCorrection ? "Enabled" : "Disabled", false);
         _borderedPanel1.AddStatusField("Initial Temperature:", sensor.InitialTemp.ToString( "##0.0#" ), false); 
         _borderedPanel1.AddStatusField("Temperature Factor:", sensor.TempFactor.ToString( "#0.0#" ), false );
         _borderedPanel1.AddStatusField("Fahrenheit Conversion:", sensor.IsConvertTempToF ? "Enabled" : "Disabled", false); 
         deltaY = _borderedPanel1.AddStatusField("Settings Type:", _sensorTypes,  "Temperature Correction" ); 
         return deltaY;
      }   // SensorTemperatureSettings
      private int SensorUnitConversionSettings( SensorConfig sensor )
      {
         int deltaY = 0;
         _borderedPanel1.Title = "Sensor (" + sensor.Name + ") Settings: ";
         _borderedPanel1.AddStatusField("Conversion Method:", sensor.IsLinear ? "Linear" : "Polynomial", false);
         _borderedPanel1.AddStatusField("Input Units:", UnitType._units[ (int)sensor.InputUnits ], false); 
         _borderedPanel1.AddStatusField("Output Units:", UnitType._units[ (int)sensor.OutputUnits ], false);
         if( sensor.IsLinear )
         {
            _borderedPanel1.AddStatusField("Output Calculation:", sensor.OutputCalcType.ToString(), false);
            _borderedPanel1.AddStatusField("Zero Reading:", sensor.ZeroReading.ToString( "####0.0###" ), false);
            _borderedPanel1.AddStatusField("Gage Factor:", sensor.GageFactor.ToString( "####0.0###" ), false); 
            _borderedPanel1.AddStatusField("Gage Offset:", sensor.Offset.ToString( "####0.0###" ), false); 
         }
         else  // Polynomial
         {
            _borderedPanel1.AddStatusField("Polynom. Coef. A:", sensor.PolynomialCoefficientA.ToString( "####0.0###" ), false);
            _borderedPanel1.AddStatusField("Polynom. Coef. B:", sensor.PolynomialCoefficientB.ToString( "####0.0###" ), false); 
            _borderedPanel1.AddStatusField("Polynom. Coef. C:", sensor.PolynomialCoefficientC.ToString( "####0.0###" ), false); 
         }
         deltaY = _borderedPanel1.AddStatusField("Settings Type:", _sensorTypes,  "Unit Conversion" ); 
         return deltaY;
      }   // SensorUnitConversionSettings

      /// <summary>
      /// Displays the settings for a workspace object
      /// </summary>
      private void DisplayWorkspaceSettings()
      {
         // Shows the workspace fields and its project names, and is also the fallback view for
         // unknown types. CurrentWorkspaceConfig is read without a null check, so a workspace must
         // be loaded.
         int i = 0;
         int deltaY = 0;
         WorkspaceConfig workspace = _projectExplorer.CurrentWorkspaceConfig;

         CreateBorderedPanel( Caltetix.Properties.Resources.IMG_PROJECT, "Workspace", "Workspace Settings:" );
         _borderedPanel1.AddStatusField("ID:", workspace.Id, false);
         _borderedPanel1.AddStatusField("Name:", workspace.Name, false);
         _borderedPanel1.AddStatusField("Description:", workspace.Description, true );
         _borderedPanel1.AddStatusField("Created:", workspace.DateCreated, false); 
         _borderedPanel1.AddStatusField("Location:", workspace.FullPath, false);

         _projects = workspace.getProjects();
         string[]  tProjects = new string[ _projects.Length ];
         foreach( ProjectConfig project in _projects ) 
            tProjects[i++] = project.Name; 

         deltaY = _borderedPanel1.AddStatusField("Projects:",tProjects, true);
         if( deltaY > _borderedPanel1.Height - _borderedPanel1.TitleHeight )
         {
            _borderedPanel1.Height = deltaY + _borderedPanel1.TitleHeight;
            _borderedPanel1.Realign();
         }
         _borderedPanel1.ConfigObjectSelectEvent += new ObjectSelectEvent( borderedPanel1_Click );
         this.Controls.Add( _borderedPanel1 );
         _currentlyDisplaying = "Workspace";
         DeviceConnectMenuEnable = false;
         this.Invalidate();
      }   /* DisplayWorkspaceSettings */
      /// <summary>
      /// Goes one level down from the panel whose name list was clicked: workspace to project,
      /// project to datalogger, datalogger to sensor. It finds the first child with that name,
      /// points the explorer at it, selects its node, then shows the child's panel. If no name
      /// matches, the explorer keeps its previous selection and that object's panel is shown.
      /// </summary>
      private void borderedPanel1_Click(object sender, EventArgs e)
      {
         string   type = ((BorderedPanel)sender).StatusType;          // may be of type workspace, project, or datalogger
         string   name = ((StatusEventArgs)e).Name;                   // Name of the clicked child object
         
         //1.  Remove control
         this.Controls.Remove( _borderedPanel1 );
         _borderedPanel1.Dispose();

         //2.  Determine if displaying project or datalogger information, draw
         ProjectConfig[] tProjs;
         ProjectConfig tProject;

         switch( type )
               {           
         case "Workspace":       // We were displaying workspace info and user selected a new project
            tProjs = _projectExplorer.CurrentWorkspaceConfig.getProjects();
            for( int i=0; i<tProjs.Length; i++ )
            {
               tProject = tProjs[i];
               if( tProject.Name == name )
               {
                  _projectExplorer.SetExplorerVars( tProject );
                  _projectExplorer.FindNodeToSelect( _projectExplorer.CurrentlyDisplaying );
                  break;
               }
            }
                  menuPrevWindow.Enabled = true;
                  DisplayProjectSettings();
                  break;
         case "Project":         // We were displaying project info, user selected new datalogger
            foreach( DataLoggerConfig logger in _projectExplorer.CurrentProjectConfig.getDataLoggers() )
               {
               if( logger.Name == name )
                     {
                     _projectExplorer.SetExplorerVars(logger);
                     _projectExplorer.FindNodeToSelect( _projectExplorer.CurrentlyDisplaying );
                     break;
                     }
               }
                  DisplayDataloggerSettings( "General Info" );
            break;
         case "Datalogger":      // We were displaying Datalogger info, user selected new sensor
            foreach( SensorConfig sensor in _projectExplorer.CurrentLoggerConfig.getSensorList() )
               {
               if( sensor.Name == name )
                     {
                     _projectExplorer.SetExplorerVars(sensor);
                     _projectExplorer.FindNodeToSelect( _projectExplorer.CurrentlyDisplaying );
                     break;
                     }
               }
                  DisplaySensorSettings( "General Info" );
                  break;
               default:
                  DisplayWorkspaceSettings();
                  break;
         }  // Switch type statement
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// e.Type names the kind of panel and e.Name the chosen section, which becomes the
      /// settingsType of the next panel.
      /// </summary>
      private void _borderedPanel1_SettingsTypeChangedEvent( object sender, StatusEventArgs e )
      {
         string type = e.Type;
         string name = e.Name;
         this.Controls.Remove( _borderedPanel1 );
         // Disposed after this event returns: the panel's own combo raised it (Mono's combo fails once disposed here).
         BeginInvoke( new MethodInvoker( _borderedPanel1.Dispose ) );
         this.Invalidate();
         switch( type )
         {
         case "Datalogger":
            DisplayDataloggerSettings( name );
            break;
         case "Sensor":
            DisplaySensorSettings( name );
            break;
         default:
            DisplayWorkspaceSettings();
            break;
         }
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Runs once a second on the UI thread and turns the statuses written by workers into screen
      /// changes. tempStatus starts as the current status; cases that finish a step assign the next
      /// status to it, and the last two lines record what was handled and store the next value.
      /// Ongoing states show their text on the first tick and one more dot each later tick, so
      /// CONNECTING reads Device Connecting, then Device Connecting., then Device Connecting.. .
      /// </summary>
      private void _timer1_Tick( object sender, EventArgs e )
      {
         // These copies are taken before any case runs. tempColStatus is written back after a
         // phase change has been handled.
         statii tempStatus = _status;
         CollectionStatii tempColStatus = _collectionStatus;

         switch( _status )  // flag for next iteration
         {
         // Clears both labels and rests in IDLE.
         case statii.CMD_DONE:
            statusLabel.Text = "";
            statLabel2.Text = "";
            tempStatus = statii.IDLE;
            break;
         #region COLLECTING STATUS
         // Collection progress is tracked in _collectionStatus. This case acts once per phase
         // change and animates between changes, while _status itself stays COLLECTING.
         case statii.COLLECTING:
            // Until the worker confirms the collection, nothing is shown.
            if( !MainForm._collectingData )
               break;
            // Now we have confirmation that data collection is at least initialized. Onward. 
            if(_prevCollectStatus.Equals( MainForm._collectionStatus ) )
            {
               // In the reading and saving phases the bar follows _progress. Any other unchanged
               // phase gets a dot.
               if( MainForm._collectionStatus.Equals( CollectionStatii.READING_DATA ) 
                  || MainForm._collectionStatus.Equals( CollectionStatii.SAVING_DATA ) )
               {
                  UpdateProgressBar( _progress, 0 );
               }
               else
                  statusLabel.Text = statusLabel.Text + ".";
            }
            else    // new state
            {
               // DONE, FAILED, TIME_OUT and CANCELLED all go through CollectionCleanUp, which sets
               // IDLE and ends this case for later ticks.
               switch( MainForm._collectionStatus )
               {
               case CollectionStatii.DONE:
                  CollectionCleanUp( "Data Collection Finished." );
                  break;
               case CollectionStatii.FAILED:
                  if( "" != MainForm._collectionError )
                     CollectionCleanUp(  MainForm._collectionError  );
                  else
                     CollectionCleanUp( "Data Collection Failed." );
                  break; 
               case CollectionStatii.INITIALIZING:
                  CollectEnableDisab( false );
                  StatusLabel1 = "Initializing Data Collection";
                  statusBar2.Visible = false;
                  progressBar1.Visible = true;
                  break;
               case CollectionStatii.RUNNING:
                  StatusLabel1 = "Collecting Data";
                  break;
               case CollectionStatii.READING_DATA:
                  // For example, Reading 12 Arrays From Logger.
                  StatusLabel1 = "Reading " + MainForm._arrays.ToString() + " Arrays From Logger";
                  break;
               case CollectionStatii.SAVING_DATA:
                  // The bar restarts for the saving pass.
                  MainForm._progress = 0;
                  StatusLabel1 = "Saving Collected Arrays.";
                  break;
               case CollectionStatii.TIME_OUT:
                  CollectionCleanUp("Data Collection Timed Out!");
                  break;
               case CollectionStatii.CANCELLED:
                  CollectionCleanUp( "Data Collection Cancelled." );
                  break;
               }
               _prevCollectStatus = MainForm._collectionStatus;
               MainForm._collectionStatus = tempColStatus;           // Set during monitorCollection() and via listener
            }

            statLabel2.Text = "";
            break;
         #endregion  COLLECTING STATUS
         #region CONNECTING STATUS
         // CONNECTING, DISCONNECTING, the export, import, shutdown and start/stop states all share
         // this pattern: text once, then dots until a worker writes the next status.
         case statii.CONNECTING:
            if( _previousStatus.Equals( _status ) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Device Connecting";
            statLabel2.Text = "";
            break;
         // Acts on the first tick only. It marks the device connected, turns Connect into
         // Disconnect, rebuilds the submenu and enables the device functions, leaving Monitor
         // disabled until a LOGGING tick enables it. It then moves to IDLE.
         case statii.CONNECTED:
            if ( _previousStatus.Equals(_status) )
               break;
            statusLabel.Text = "";
            statusBar2.Text = " CONNECTED  |           | ";
            //                 CONNECTED
            //                 CONNECTED  |  LOGGING
            //                 CONNECTED  |  LOGGING  |  MONITOR
            _deviceConnected = true;

            UpdateButton( _connectMe,  Caltetix.Properties.Resources.IMG_DISCONNECT_BIG, "Disconnect" );

            _loggerMenuText[MNU_CONNECT] = DISCONNECT;
            // With logging off (StopLogging clears the flag before it sets CONNECTED, often
            // within one tick), the Log button and menu go back to "start".
            if( !_loggingEnabled )
                  {
               UpdateButton( _logMe,  Caltetix.Properties.Resources.IMG_LOGGING_START, "Log" );
               _loggerMenuText[MNU_LOGGING] = LOGGING_START;
                  }
            tempStatus = statii.IDLE;

            RefreshLoggerSubMenuItems( _loggerMenuText );
            EnableDisableLoggerFunctions( true );
            MonitorEnableDisab( false );

            break;
         case statii.DISCONNECTING:
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Device Disconnecting";
            statLabel2.Text = "";
            break;
         // Resets the button captions and menu texts to their start values, clears the connection
         // and logging flags, and greys out everything that needs a device.
         case statii.DISCONNECTED:   
            statusLabel.Text = "";
            statusBar2.Text = "DISCONNECTED|              |         ";

            UpdateButton( _connectMe,  Caltetix.Properties.Resources.IMG_CONNECT_BIG, "Connect" );
            _deviceConnected = false;
            _loggingEnabled = false;
            tempStatus = statii.IDLE;         //7/24/12, this was causing thread lock

            UpdateButton( _logMe,  Caltetix.Properties.Resources.IMG_LOGGING_START, "Log" );
            _loggerMenuText[MNU_LOGGING] = LOGGING_START;
            _loggerMenuText[MNU_CONNECT] = CONNECT;
            RefreshLoggerSubMenuItems( _loggerMenuText );
            //
            EnableDisableLoggerFunctions( false );
            MonitorEnableDisab( false );

            break;
         #endregion  CONNECTING STATUS
         #region EXPORT STATUS
         case statii.EXPORTING_PROJ:
            if( _previousStatus.Equals( _status ) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Exporting Project";
            statLabel2.Text = "";
            break;
         // The failure text depends on the status the previous tick handled, through ParseFailure.
         // The IDLE case clears it on the second IDLE tick.
         case statii.FAILED:
            StatusLabel1 = ParseFailure(_previousStatus);
            tempStatus = statii.IDLE;
            break;
         // The first IDLE tick keeps any message left by the previous state; the second clears it,
         // so a result text stays up for one extra tick.
         case statii.IDLE:
            if( _previousStatus.Equals(_status) )
               {
               StatusLabel1 = "";
               }
            break;
         #endregion  EXPORT STATUS
         #region IMPORT STATUS
         case statii.IMPORTING_LOGGER:
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Importing Datalogger";
            statLabel2.Text = "";
            break;
         case statii.IMPORTING_PROJ:
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Importing Project";
            statLabel2.Text = "";
            break;
         #endregion  IMPORT STATUS
         #region LOGGING STATUS
         // Opens or reuses the monitoring panel and shows the reading taken before monitoring
         // started. It hides the buttons, status label, explorer and settings panel and sets the
         // menu entry to Stop Monitoring. Without a current sensor it stops monitoring on the
         // device and returns early, skipping the method's last two lines, so the next tick
         // handles the LOGGING value written here.
         case statii.MONITORING:
            StatusLabel1 = "";
            statusBar2.Text = " CONNECTED  |  LOGGING  | MONITORING ";
            _deviceConnected = true;
            tempStatus = statii.IDLE;

            if( null == _currentDataLogger.getCurrentSensor() )
                  {
               statusLabel.Text = "No current sensor!";
               statusBar2.Text = " CONNECTED  |  LOGGING  |            ";
               _currentDataLogger.DoStopMonitoring();
               _monitoringEnabled = false;
               _status = statii.LOGGING;
               return;
                  }

            // Open monitoring GUI
            if( null == _monitorPanel  )
            {
                  // One panel per monitoring session; the LOGGING tick drops it when monitoring
                  // ends.
                  _monitorPanel = new Monitor( this, "Monitoring: " + _currentDataLogger.getCurrentSensor().Configuration.Name, _currentDataLogger, FactorX, FactorY ); 
               this.Controls.Add( _monitorPanel );
               _monitorPanel.Location = new Point(10, 5);
               _monitorPanel.MonitorClosingEvent += new ButtonClickEvent( _monitorPanel_MonitorClosingEvent );
            }
            if( "" != _initialRead )
               _monitorPanel.UpdateValues( _currentDataLogger.convertMessageToDataArrayForStorage( _initialRead ) );

            _connectMe.Visible = false;
            _logMe.Visible = false;
            _monitorMe.Visible = false;
            _collectMe.Visible = false;
            statusLabel.Visible = false;

            //update button / menu
            _loggerMenuText[MNU_MONITOR] = STOP_MONITORING;
            RefreshLoggerSubMenuItems( _loggerMenuText );
            ShowOrHideProjectExplorer( false );
            if( null != _borderedPanel1 )
               _borderedPanel1.Visible = false;
            _monitorPanel.Visible = true;
            break;
         case statii.LOGGING:
            statusLabel.Text = "";
            statusBar2.Text = " CONNECTED  |  LOGGING  | ";
            // The UI hidden by MONITORING is restored whenever monitoring is off (StopMonitoring
            // clears the flag before it sets LOGGING, often within one tick).
            if( !_monitoringEnabled )
                  {
               _loggerMenuText[MNU_MONITOR] = START_MONITORING;
               RefreshLoggerSubMenuItems( _loggerMenuText );

               if( null != _monitorPanel )
                     {
                  _monitorPanel.Visible = false;
                  // The panel holds its logger and channel list; the next monitoring makes a new one.
                  _monitorPanel = null;
                  _connectMe.Visible = true;
                  _logMe.Visible = true;
                  _monitorMe.Visible = true;
                  _collectMe.Visible = true;
                  statusLabel.Visible = true;
                  Cursor.Current = Cursors.Default;
                     }             
               // The view last chosen from the menu, settings panel or explorer, comes back.
               if( settingsViewMenu.Checked )
                  _borderedPanel1.Visible = true;
               if( projectExplorerMenu.Checked )
                  ShowOrHideProjectExplorer( true );
                  }
            // Logging implies a connection, so both flags are set even when no tick saw CONNECTED.
            _deviceConnected = true;
            _loggingEnabled = true;
            tempStatus = statii.IDLE;

            //update button / menu
            _loggerMenuText[MNU_LOGGING] = LOGGING_STOP;
            RefreshLoggerSubMenuItems( _loggerMenuText );

            UpdateButton( _logMe,  Caltetix.Properties.Resources.IMG_LOGGING_STOP, "Stop Log" );
            MonitorEnableDisab( true );
            break;
         #endregion  LOGGING STATUS
         #region MISC STATUS
         // Stays set while ConnectToLogger's mismatch dialog is open; the worker then writes the
         // outcome of the user's choice.
         case statii.ID_MISMATCH:
            if( _previousStatus.Equals( _status ) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "ID Mismatch";
            break;
         // The done states stay set until another command changes _status. Only the first tick
         // does the one-time work; later ticks just keep the label clear.
         case statii.LOGGER_EXPORT_DONE:
            statusLabel.Text = "";   
            if( !_previousStatus.Equals(_status) )
               {
               menuItemExportDataLogger.Enabled = true;
               Cursor.Current = Cursors.Default;
               }
            break;
         // On the first tick in a DONE state (the work may end within one tick) the menu item comes
         // back and the tree is rebuilt with the imported item selected, unless the import returned nothing.
         case statii.LOGGER_IMPORT_DONE:
            statusLabel.Text = "";
            if( !_previousStatus.Equals(_status) )
               {
               if( null != _importedLoggerCfg ) // restore tree & display imported config
                  _projectExplorer.RestoreTree( Program.Instance.WorkspaceMgr.CurrentWorkspace, _importedLoggerCfg ); 
               menuItemImportDataLogger.Enabled = true;
               Cursor.Current = Cursors.Default;
               }
            break;
         case statii.PROJECT_EXPORT_DONE:
            statusLabel.Text = "";   
            if( !_previousStatus.Equals(_status) )
               {
               menuItemExportProject.Enabled = true;
               Cursor.Current = Cursors.Default;
               }
            break;
         case statii.PROJECT_IMPORT_DONE:
            statusLabel.Text = "";
            if( !_previousStatus.Equals(_status) )
               {
               if( null != _importedProjectCfg ) // restore tree & display imported config
                  _projectExplorer.RestoreTree( Program.Instance.WorkspaceMgr.CurrentWorkspace, _importedProjectCfg ); 
               menuItemImportProject.Enabled = true;
               Cursor.Current = Cursors.Default;
               }
            break;
         case statii.SHUTTING_DOWN:
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Shutting Down";
            break;
         #endregion  MISC STATUS
         #region LOGGING
         case statii.START_LOGGING:
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Starting Logging";
            break;
         case statii.STOP_LOGGING:  
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Stopping Logging";
            break;
         case statii.START_MONITORING:
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Starting Monitoring";
            break;
         case statii.STOP_MONITORING:
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Stopping Monitoring";
            break;
         #endregion  LOGGING
         #region UPLOAD
         case statii.UPLOADING_SETTINGS:
            if( _previousStatus.Equals(_status) )
               statusLabel.Text = statusLabel.Text + ".";
            else
               StatusLabel1 = "Uploading Settings";
            statLabel2.Text = "";
            break;
         // Re-enables the items the upload handler disabled and picks the next state from the
         // device: monitoring wins over logging, and CONNECTED is the fallback.
         case statii.UPLOAD_DONE:
            uploadSettingsMenu.Enabled = true;
            viewDataFileMenuItem.Enabled = true;
            menuTermWindow.Enabled = true;
            DataLogger logger = Navigator.CurrentDataLogger;
            statusLabel.Text = "";
            if( logger.isMonitoringEnabled() )
            {
               tempStatus = statii.MONITORING;
            }
            else if( logger.IsLoggingEnabled() )
            {
               tempStatus = statii.LOGGING;
            }
            else
            {
               tempStatus = statii.CONNECTED;
            }
            break;
         #endregion  UPLOAD
         default:
            break;
         }  // Primary Switch statement

         // Only the early return in the MONITORING case skips these two lines.
         _previousStatus = _status;
         _status = tempStatus;

      } /* _timer1_Tick() */
      #region FORM RELATED EVENT HANDLERS

      /// <summary>
      /// Handler triggered when the monitor panel is closed.
      /// </summary>
      private void _monitorPanel_MonitorClosingEvent( object sender, EventArgs e )
      {
         // While _monitoringEnabled is true, closing the panel runs the same toggle as the menu
         // and so stops monitoring.
         monitoringMenuItem_Click( sender, new EventArgs() );
      }
      /// <summary>
      /// Shows the wait cursor, waits for the running command thread, then exits the application.
      /// </summary>
      private void Form1_Closing(object sender, CancelEventArgs e)
      {
         Cursor.Current = Cursors.WaitCursor;
         _status = statii.SHUTTING_DOWN;

         CheckCommandThread();


         Caltetix.Program.Instance.ExitApplication();          // Since timer thread keeps app open, explicit exit is required.   
         } /* Form1_Closing */


   
      /// <summary>
      /// Ends the splash screen thread, if there is one, once the form has loaded.
      /// </summary>
      private void Form1_Load(object sender, EventArgs e)
      {
         if( null != Program.Instance.SplashThread )
            Program.Instance.SplashThread.Abort();
            }  /* Form1_Load */
      private void Form1_Resize(object sender, EventArgs e)
      {
         int lblTop = statusBar2.Top - ( (3*statusLabel.Height)  + (7*ScaleY(_pad)/2) );
      }   /* Form1_Resize */
      private void statusLabel_TextChanged(object sender, EventArgs args)
      {

      }      
      #endregion // FORM RELATED EVENT HANDLERS
      #region MENU EVENT HANDLERS
      /// <summary>
      /// A datalogger must be selected, since its name is read without a null check. After a
      /// confirmation whose default button is No, it removes the logger from its project. Only if
      /// that succeeds is the tree rebuilt with the parent selected and the logger's FullPath
      /// passed to ImportExport.CleanUp. The path and parent node are read before the delete, while
      /// the logger still exists.
      /// </summary>
      void menuDeleteLogger_Click(object sender, EventArgs e)
      {
         string loggerName = _projectExplorer.CurrentLoggerConfig.Name;
         if( DialogResult.Yes == MessageBox.Show( "This command will cause\nthe deletion of dataloger:\n" 
                                                + loggerName 
                                                + ", all sensor\nconfigurations and any\ncollected data.\n\nAre you REALLY sure?", 
                                                "Delete Datalogger", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                                                MessageBoxDefaultButton.Button2 ) )
         {
            Cursor.Current = Cursors.WaitCursor;
            string fullPath = _projectExplorer.CurrentLoggerConfig.FullPath;
            TreeNode prevParentNode = _projectExplorer.CurrentNodeSelection.Parent;
            if( _projectExplorer.CurrentProjectConfig.delete( _projectExplorer.CurrentLoggerConfig ) )
            {
               WorkspaceConfig workspace = Program.Instance.WorkspaceMgr.CurrentWorkspace;
               _projectExplorer.RestoreTree( workspace, (BaseConfigObject)prevParentNode.Tag );
               JallaNix.ImporterExporter.ImportExport.CleanUp( fullPath );                  
            }
            Cursor.Current = Cursors.Default;
         }
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Same flow for the selected project. After a successful delete, the tree is rebuilt with
      /// the workspace selected.
      /// </summary>
      void menuDeleteProject_Click(object sender, EventArgs e)
      {
         string projName = _projectExplorer.CurrentProjectConfig.Name;
         string loggers = _projectExplorer.CurrentProjectConfig.getDataLoggers().Count.ToString();
         if( DialogResult.Yes == MessageBox.Show( "This command will cause\nthe deletion of project:\n" 
                                                            + projName + ", " + loggers + " datalogger \nconfiguration(s), as well as \nany collected data.\n\nAre you REALLY sure?", 
                                                            "Delete Project", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                                                            MessageBoxDefaultButton.Button2 ) )
         {
            Cursor.Current = Cursors.WaitCursor;
            string fullPath = _projectExplorer.CurrentProjectConfig.FullPath;
            if( _projectExplorer.CurrentWorkspaceConfig.delete( _projectExplorer.CurrentProjectConfig ) )
            {
               WorkspaceConfig workspace = Program.Instance.WorkspaceMgr.CurrentWorkspace;
               _projectExplorer.RestoreTree( workspace, workspace );
               JallaNix.ImporterExporter.ImportExport.CleanUp( fullPath );                 
            }
            Cursor.Current = Cursors.Default;
         }

      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Opens the export dialog for the navigator's current datalogger only when a history.xml
      /// configuration can be loaded from its data path. A null result means there is nothing to
      /// export.
      /// </summary>
      void menuItemExportDataFile_Click( object o, EventArgs e )
      {
         DataLogger dataLogger = Navigator.CurrentDataLogger;
         if( null != dataLogger )
         {
            // We should check the directory for files to export & return if there are none!
            DataLoggerConfig logger = dataLogger.Configuration;
            JallaNix.XMLConfiguration.Xmlconfig fullPath = BelveLio.utils.Utils.getConfiguration( logger.DataPath, "history.xml" ); 
            if( null == fullPath )
            {
               MessageBox.Show( "There are no data files to export for this datalogger.", "Export Data files",
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
               return;
            }
            // Display 
            Caltetix.View.Dialog.DataExportDialog dialog = 
                  new Caltetix.View.Dialog.DataExportDialog( _projectExplorer.CurrentNodeSelection, "Data Export", dataLogger );
            dialog.ShowDialog();
         }
         else
         {
            MessageBox.Show( "Select a Datalogger device in the Project Explorer\nin order to export data files.", "Export Data files" );
         }
      } /* ---------------------------------------------------------------------------- */ 
      /// <summary>
      /// Takes the logger and project to export from the tree selection. A datalogger node gives
      /// its own Id and its parent's; a sensor node gives its parent's and grandparent's; any other
      /// node cancels. After a folder is chosen, it disables this entry and runs ExportDataLogger
      /// on a new command thread, and the LOGGER_EXPORT_DONE tick re-enables the entry.
      /// </summary>
      private void menuItemExportDataLogger_Click(object sender, System.EventArgs e)
      {
         if( typeof(JallaNix.Workspace.Configuration.DataLoggerConfig) != _projectExplorer.SelectedNode.Tag.GetType() )
                  {
            if( typeof(JallaNix.Workspace.Configuration.SensorConfig) != _projectExplorer.SelectedNode.Tag.GetType() ) 
                    {
               MessageBox.Show( "No datalogger selected for export.", "DataLogger Export Cancelled");
               return;
                     }
            _exportLogger = ((DataLoggerConfig)_projectExplorer.SelectedNode.Parent.Tag).Id; // Assume it was a Sensor selection
            _importExportProject = ((ProjectConfig)_projectExplorer.SelectedNode.Parent.Parent.Tag).Id;
               }
         else  // It's a DataLogger
                  {
            _exportLogger = ((DataLoggerConfig)_projectExplorer.SelectedNode.Tag).Id;
            _importExportProject = ((ProjectConfig)_projectExplorer.SelectedNode.Parent.Tag).Id;
                  }
         // An empty path means the picker was cancelled, so nothing is exported. The folder
         // separator is then appended when missing, so the exporter can add file names directly.
         if( "" == ( _exportPath = SelectExportPath( false ) ) )
            return;
         Invalidate();

         if( !_exportPath.EndsWith( Program.Instance.FolderSeperator ) )
            _exportPath += Program.Instance.FolderSeperator;
         _commandThread = new Thread( new ThreadStart( ExportDataLogger ) );
         menuItemExportDataLogger.Enabled = false;
         Cursor.Current = Cursors.WaitCursor;
         _status = statii.EXPORTING_LOGGER;
         _commandThread.Start();
         _timer1.Enabled = true;
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// A selected project node is exported directly. Otherwise the user picks a project by name,
      /// and the name is replaced by the Id of the first project with that name; it stays a name if
      /// none matches. The export then runs like the datalogger export and ends in
      /// PROJECT_EXPORT_DONE.
      /// </summary>
      private void menuItemExportProject_Click(object sender, System.EventArgs e)
      {
         // Export the project selected or if a datalogger was selected, export that dataloggers' project
         if( typeof(JallaNix.Workspace.Configuration.ProjectConfig) != _projectExplorer.SelectedNode.Tag.GetType() ) // Not a project
                  {
            _importExportProject = SelectNewProject( false, "Select the project to be exported:" );
            if( "" == _importExportProject )
                        {
               MessageBox.Show( "No project for export was selected.", "Project Export Cancelled");
               return;
                        }
            // Find the new project title so it can be displayed on exit
            ProjectConfig tProj; 
            ProjectConfig[] tProjs = _projectExplorer.CurrentWorkspaceConfig.getProjects();
            for( int i=0; i<tProjs.Length; i++ )
                        {
               tProj = tProjs[i];
               if( tProj.Name == _importExportProject )
                           {
                  _importExportProject = tProj.Id;
                  break;
                           }
                        }
                  } 
         else  // It's a project
                  {
            _importExportProject = ((ProjectConfig)_projectExplorer.SelectedNode.Tag).Id;
                  }
         if( "" == ( _exportPath = SelectExportPath( true ) ) )
            return;
         Invalidate();

         if( !_exportPath.EndsWith( Program.Instance.FolderSeperator ) )
            _exportPath += Program.Instance.FolderSeperator;
         _commandThread = new Thread( new ThreadStart( ExportProject ) );
         menuItemExportProject.Enabled = false;
         Cursor.Current = Cursors.WaitCursor;
         _status = statii.EXPORTING_PROJ;
         _commandThread.Start();
         _timer1.Enabled = true;
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Asks for an .lvde file, then asks for the target project unless a project node is
      /// selected. A name matching an existing project uses its Id. Any other name creates and
      /// saves a new project, and a configuration error there cancels the import. ImportDatalogger
      /// then runs on a new command thread.
      /// </summary>
      private void menuItemImportDataLogger_Click(object sender, System.EventArgs e)
      {
         string projName = "";
         string procDir = "\\My Documents";
         OpenFileDialogEx  opn = new OpenFileDialogEx();
         opn.Text = "Select .LVDE File";
         opn.Filter ="*.lvde";
         opn.InitialDirectory = procDir;
         //
         if( !( DialogResult.OK == opn.ShowDialog() ) )
         {
            MessageBox.Show("No file selected!", "DataLogger Import File");
         }
         else
         {
            _importPath = opn.FileName;
            opn.Dispose();

            if( typeof(JallaNix.Workspace.Configuration.ProjectConfig) != _projectExplorer.SelectedNode.Tag.GetType() ) // Not a project
                     {
               // Selection will be to connect this logger to which project, select from existing or create new
               projName = SelectNewProject( true, "Select the project (or enter a new name) where the new datalogger will be imported to:" );
               if( "" == projName )
                  return;

               ProjectConfig tProj, project = null;
               ProjectConfig[] tProjs = _projectExplorer.CurrentWorkspaceConfig.getProjects();
               // found stays true only when no existing project has the chosen name, and that is
               // the case in which a new project is made.
               bool found = true;
               for( int i=0; i<tProjs.Length; i++ )
                        {
                  tProj = tProjs[i];
                  if( tProj.Name == projName )
                     {
                     found = false;
                     _importExportProject = tProj.Id;
                     break;
                     }
                        }
               if( found ) // Create new project from list
                        {
                  project = new ProjectConfig( ProjectConfig.generateNewId() );
                  project.Name = projName;
                  project.Description = "Project to contain imported datalogger";
                  try
                           {
                     WorkspaceManager.getInstance().addProject( project );  // save occurs in 'addProject'
                     _importExportProject = project.Id;
                           }
                  catch(CaltetixConfigurationException)
                           {
                     return;
                           }
                        }     // found
                  }
            else  // It's already a project
                  {
               _importExportProject = ((ProjectConfig)_projectExplorer.SelectedNode.Tag).Id;
                  }
                  _commandThread = new Thread( new ThreadStart( ImportDatalogger ) );
                  menuItemImportDataLogger.Enabled = false;
                  Cursor.Current = Cursors.WaitCursor;

                  _status = statii.IMPORTING_LOGGER;
                  _commandThread.Start();
                  _timer1.Enabled = true;
               }
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Asks for an .lvpe file and imports it on a new command thread. The tree is rebuilt and the
      /// result selected on the PROJECT_IMPORT_DONE tick.
      /// </summary>
      private void menuItemImportProject_Click(object sender, System.EventArgs e)
      {
         string procDir = "\\My Documents";
         OpenFileDialogEx  opn = new OpenFileDialogEx();
         opn.Text = "Select .LVPE File";
         opn.Filter ="*.lvpe";
         opn.InitialDirectory = procDir;
         //
         if( !(DialogResult.OK == opn.ShowDialog()) )
         {
            MessageBox.Show("No file selected!", "Project Import File");
         }
         else
         {
            _importPath = opn.FileName;
            _commandThread = new Thread( new ThreadStart( ImportProject ) );
            menuItemImportProject.Enabled = false;
            Cursor.Current = Cursors.WaitCursor;
            _status = statii.IMPORTING_PROJ;
            _commandThread.Start();
            _timer1.Enabled = true;
         }
               } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Worker body: exports the logger into _exportPath and sets the done status once the call
      /// returns.
      /// </summary>
      private void ExportDataLogger()
      {
         ImportExport importExport = new ImportExport( Program.Instance.WorkspaceMgr, _importExportProject, _exportPath );
         importExport.ExportDataLogger( _exportLogger );  
         _status = statii.LOGGER_EXPORT_DONE;
      }  // ExportDataLogger
      private void ExportProject()
      { 
         ImportExport importExport = new ImportExport( Program.Instance.WorkspaceMgr, _importExportProject, _exportPath );
         importExport.ExportProject();   
         _status = statii.PROJECT_EXPORT_DONE;
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// The imported configuration is stored before the status is written, so the done tick can
      /// select it.
      /// </summary>
      private void ImportDatalogger()
      {
         ImportExport importExport = new ImportExport( Program.Instance.WorkspaceMgr, _importExportProject, _importPath );
         _importedLoggerCfg = importExport.ImportDatalogger();
         _status = statii.LOGGER_IMPORT_DONE;
      }  // ImportDatalogger

      /// <summary>
      /// Unlike the datalogger import, it passes an empty project Id.
      /// </summary>
      private void ImportProject()
      {
         ImportExport importExport = new ImportExport( Program.Instance.WorkspaceMgr, "", _importPath );
         _importedProjectCfg = importExport.ImportProject();   
         _status = statii.PROJECT_IMPORT_DONE;
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Folder picker starting at My Documents. It returns the chosen folder, or an empty string
      /// after telling the user that no path was selected; callers treat the empty string as a
      /// cancel.
      /// </summary>
      private string SelectExportPath( bool isProject )
      {
         string procDir = "\\My Documents";
         string titleStr = isProject ? "Project Export" : "DataLogger Export";
         OpenFileDialogEx  opn = new OpenFileDialogEx();
         opn.Text = "Select Export Path";
         opn.SelectionMode = OpenFileDialogEx.SelectionModes.OnlyFolderSelection;
         opn.InitialDirectory = procDir;     
         if( !( DialogResult.OK == opn.ShowDialog() ) )
         {
            MessageBox.Show("No path selected!", titleStr );
            opn.Dispose();
            return "";
         }
         procDir = opn.CurrentPath;
         opn.Dispose();
         return procDir;
      } /* ---------------------------------------------------------------------------- */
      void switchWorkspaceMenu_Click( object sender, EventArgs e )
      {
         SwitchWorkspace();
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Requires a current logger. It lists that logger's data files and opens the viewer on them.
      /// A null or empty list shows a message instead, and an Abort result from the viewer is
      /// reported as a file problem.
      /// </summary>
      private void viewDataFileMenuItem_Click( object sender, EventArgs e )
            {
         DataLoggerConfig loggerCfg = Navigator.CurrentDataLogger.getConfiguration(); 
         List<string> dataFiles = BelveLio.utils.Utils.GetDataFiles( loggerCfg.DataPath, "", false, true );

         if( ( null == dataFiles ) || ( 0 == dataFiles.Count ) )
                  {
            MessageBox.Show(   string.Format("No data files to view for logger: {0}", loggerCfg.Name ), 
                        "Data View Cancelled", 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Hand, 
                                MessageBoxDefaultButton.Button1 );
            return;
                  }
            DataFileViewer viewer = 
                  new DataFileViewer( dataFiles.ToArray(), loggerCfg.Name, Navigator.CurrentDataLogger.getChannelCount() );
            viewer.Text = "Select File to View:";
            DialogResult result = viewer.ShowDialog();  

            if( result == DialogResult.Abort )
                  {
                  MessageBox.Show(   string.Format("Problem viewing data for logger: {0}", loggerCfg.Name ),  "File corruption" );
                  }
            viewer.Dispose();
      } /* ---------------------------------------------------------------------------- */ 
      /// <summary>
      /// Waits for the previous command and disables the file and terminal items for the duration.
      /// It then runs UploadSettings on a new command thread; the UPLOAD_DONE tick re-enables the
      /// items.
      /// </summary>
      void uploadSettingsMenu_Click( object sender, EventArgs e )
      {
         CheckCommandThread();
         _commandThread = new Thread( new ThreadStart( UploadSettings ) );
         _status = statii.UPLOADING_SETTINGS;
         uploadSettingsMenu.Enabled = false;
         viewDataFileMenuItem.Enabled = false;
         menuTermWindow.Enabled = false;
         _commandThread.Start();
         _timer1.Enabled = true;
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Close raises Closing, so exiting also goes through Form1_Closing and its application
      /// shutdown.
      /// </summary>
      void exitToolStripMenuItem_Click( object sender, EventArgs e )
      {
         Close();
      } /* ---------------------------------------------------------------------------- */
      void connectToDeviceToolStripMenuItem_Click( object sender, EventArgs e )
            {
         ConnectDisconnectLogger();
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Toggles the connection of the navigator's current logger. It connects only when the device
      /// is not connected and the form is in a resting state (DISCONNECTED, FAILED, IDLE or NONE);
      /// any other case disconnects. For example, after a finished connect the status is IDLE but
      /// the device is connected, so a click disconnects.
      /// </summary>
      private void ConnectDisconnectLogger()
      {
         _currentDataLogger = Caltetix.Controller.Navigator.CurrentDataLogger;
         if( null == _currentDataLogger )  
         {
            statusLabel.Text = "No logger selected!";
            return;
         }
         // Waiting here means the status test below sees the previous command's final result
         // rather than an in-progress value.
         CheckCommandThread();
         if( !_currentDataLogger.isConnected() &&             
                  (_status == statii.DISCONNECTED || _status == statii.FAILED || _status == statii.IDLE || _status == statii.NONE )    )
         {
            _commandThread = new Thread( new ThreadStart( ConnectToLogger ) );
            _commandThread.Name = "CONNECT";
            _status = statii.CONNECTING;
         }
         else  // Check for Connected? 
         {
            _commandThread = new Thread( new ThreadStart( DisconnectFromLogger ) );
            _commandThread.Name = "DISCONNECT";
            _status = statii.DISCONNECTING;
         }
            _timer1.Enabled = true;
            _commandThread.Start();
      } /* ---------------------------------------------------------------------------- */

      /// <summary>
      /// Blocks the UI thread until the stored command thread ends, showing that thread's name in
      /// the status label, and then forgets the thread. The timer runs on the same thread, so no
      /// status updates appear during the wait.
      /// </summary>
      private void CheckCommandThread()
      {
         if( null != _commandThread )
         {
            string operation = _commandThread.Name;
            StatusLabel1 = "Waiting for " + operation + " operation to complete.";
            _commandThread.Join();
            _commandThread.Abort();
            BelveLio.utils.Utils.Sleep( 50 );
            _commandThread = null;
         }
      }  /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Requires a current logger. After confirmation it records the logging state and asks the
      /// device to clear its memory. On success it resets the saved collection position: the last
      /// collected date becomes empty, and the ordinal and user position become 1.
      /// RestoreLoggingState is called with the recorded state whether or not the reset worked.
      /// </summary>
      void resetMemoryMenuItem_Click( object sender, EventArgs e )
            {
         DataLogger logger = Navigator.CurrentDataLogger;
         if( DialogResult.Yes == 
               MessageBox.Show(    "Memory reset will result in the loss of all stored data." + "\n" + "Do you want to continue?\n ", 
                                    "Memory reset warning", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1 ) )
                  {
            DataLoggerState state = logger.GetCurrentLoggingState();
            if( logger.resetMemory() )
            {
               MessageBox.Show("Datalogger memory was reset", "Memory reset");
                        try
                        {
                  DataLoggerConfig dlConfig = logger.getConfiguration(); 
                  dlConfig.LastCollectedDate = "";
                  dlConfig.SetOrdinal(1);
                  dlConfig.UserPosition = 1;
                  dlConfig.save();
               }
               catch(CaltetixConfigurationException ex)
               {
                  Program.Log.Error("ERROR saving Datalogger configuration after memory reset!" + ex.Message );
               }
            }
            else
               MessageBox.Show("Unable to reset memory! Please try again.", "Memory not reset" );
            logger.RestoreLoggingState( state );  // restore logger state
               }
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// setTime returns the time it set; an empty or null string counts as a failure.
      /// </summary>
      void setTimeMenuItem_Click( object sender, EventArgs e )
            {
         DataLogger logger = Navigator.CurrentDataLogger;
         if( DialogResult.Yes == 
               MessageBox.Show(    "This action will set Datalogger time." + "\n" + "Would you like to continue?", 
                                    "Datalogger time setting", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,
                                    MessageBoxDefaultButton.Button1 ) )
               {
            string time = logger.setTime();
            if( ( "" != time ) && ( null != time ) )
               MessageBox.Show("Logger date & time was set to: " + time, "Time setting"); 
            else
               MessageBox.Show("Logger time setting failed.\nPlease check connections!", "Time setting error" );
               }
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// The dialog opens only for a selected logger with at least one sensor.
      /// </summary>
      void zeroReadingMenuItem_Click( object sender, EventArgs e )
            {
         DataLogger logger = Navigator.CurrentDataLogger;
         if( ( null != logger ) && ( logger.getSensorCount() >  0 ) )
               {
            ZeroReadDialog dialog = new ZeroReadDialog( logger );
            dialog.ShowDialog();
               }
         else
         {
            MessageBox.Show( "Datalogger is not selected or no sensor has been defined.","Sensor settings problem",
                             MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
         }
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Starts or stops monitoring depending on _monitoringEnabled. The stop runs on a local
      /// thread that is not stored in _commandThread, so CheckCommandThread does not wait for it.
      /// With no logger selected, the logging entry caption is reset to Start Logging.
      /// </summary>
      void monitoringMenuItem_Click( object sender, EventArgs e )
            {     
         _currentDataLogger = Navigator.CurrentDataLogger;
         if( null == _currentDataLogger )  
         {
                  _loggerMenuText[MNU_LOGGING] = LOGGING_START;
                  RefreshLoggerSubMenuItems( _loggerMenuText );
            statusLabel.Text = "No logger selected!";
         }
         else
         {
               if( !_monitoringEnabled )
                     {
                  _commandThread = new Thread( new ThreadStart( StartMonitoring ) );
                  _status = statii.START_MONITORING;
                  _timer1.Enabled = true;
                  _commandThread.Start();
                     }
               else
                     {
                  Thread tempThread = new Thread( new ThreadStart( StopMonitoring ) );
                  _status = statii.STOP_MONITORING;
                  _timer1.Enabled = true;
                  tempThread.Start();
                     }
            }
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Needs a selected logger with at least one sensor; otherwise only the status label explains
      /// why. The worker decides the outcome: LOGGING or CONNECTED on success, IDLE when the device
      /// call fails.
      /// </summary>
      void loggingMenuItem_Click( object sender, EventArgs e )
            {
         _currentDataLogger = Navigator.CurrentDataLogger;
         if( null == _currentDataLogger )  
         {
                  statusLabel.Text = "No logger selected!";
         }
                  else if( _currentDataLogger.getSensorCount() < 1 )
                  {
            statusLabel.Text = "No sensor(s) defined!";
         }
                  else
                  {
               if( !_loggingEnabled )
                     {
                  _commandThread = new Thread( new ThreadStart( StartLogging ) );
                  _status = statii.START_LOGGING;
                        _timer1.Enabled = true;
                  _commandThread.Start();
                  }
               else
                     {
                     _commandThread = new Thread( new ThreadStart( StopLogging ) );
                  _status = statii.STOP_LOGGING;
                  _timer1.Enabled = true;
                  _commandThread.Start();
               }
            }
            } /* ---------------------------------------------------------------------------- */
      void aboutToolStripMenuItem_Click(object sender, EventArgs e)
      {
         // create and display about box
         AboutLVM a = new AboutLVM( Navigator.CurrentDataLogger );
         string copyright = a.AssemblyCopyright;
         string strTitle = string.Format( " ** {0} **\n\n", a.AssemblyTitle );
         string strMsg = "{0}{1}\n{2}, {3}, all rights reserved.\nVersion: {4}{5}{6}";
         string msg = string.Format(     strMsg, strTitle, a.AssemblyDescription, 
                                       AboutLVM.AssemblyCompany, copyright, 
                                       a.AssemblyVersion, this._strBeta, a.LoggerVersion );
         MessageBox.Show(  msg, 
                           string.Format("About {0}", a.AssemblyTitle), 
                           MessageBoxButtons.OK, MessageBoxIcon.Information, 
                           MessageBoxDefaultButton.Button1 );
      } /* ---------------------------------------------------------------------------- */
      void editSettingsMenuItem_Click( object sender, EventArgs e )
            {
         EditExplorerElement();
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Opens the terminal dialog on the current logger.
      /// </summary>
      void menuTermWindow_Click( object sender, EventArgs e )
            {
         DataLogger currentLogger = Navigator.CurrentDataLogger;
         TerminalWindow terminal = new TerminalWindow( currentLogger );
         terminal.ShowDialog();
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Replaces the panel with the one a level up. A project goes to the workspace, which also
      /// disables this entry; a datalogger goes to its project; a sensor goes to the datalogger's
      /// general section.
      /// </summary>
      void menuPrevWindow_Click( object sender, EventArgs e )
      {
         this.Controls.Remove( _borderedPanel1 );
         _borderedPanel1.Dispose();
         switch( _currentlyDisplaying ) 
         {
         case "Project":
            DisplayWorkspaceSettings();
            menuPrevWindow.Enabled = false;
            break;
         case "Datalogger":
            DisplayProjectSettings();
            break;
         case "Sensor":
            DisplayDataloggerSettings("General Info");
            break;
         default:
               DisplayWorkspaceSettings();
            break;
      }
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Shows the explorer, hides the settings panel and selects in the tree the object the panel
      /// was showing.
      /// </summary>
      void projectExplorerMenu_Click( object sender, EventArgs e )
            {
         ShowOrHideProjectExplorer( true );
         if( null != _borderedPanel1 )
            _borderedPanel1.Visible = false;
         settingsViewMenu.Checked = false;
         projectExplorerMenu.Checked = true;
         menuPrevWindow.Enabled = false;
         
         _projectExplorer.FindNodeToSelect( _currentlyDisplaying );
            } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Shows the general-section panel for whatever the explorer has selected, then hides the
      /// explorer. The workspace view has no level above it, so Previous Panel is disabled there.
      /// </summary>
      void settingsViewMenu_Click( object sender, EventArgs e )
            {
         menuPrevWindow.Enabled = true;
         switch ( _projectExplorer.CurrentlyDisplaying )  
                  {
         case "Project":
                        DisplayProjectSettings();
                        break;
         case "Datalogger":
                        DisplayDataloggerSettings("General Info");
            break;
            case "Sensor":
               DisplaySensorSettings( "General Info" );
               break;
            default:
               DisplayWorkspaceSettings();             
               menuPrevWindow.Enabled = false;
               break;
                  }
         ShowOrHideProjectExplorer( false );
         projectExplorerMenu.Checked = false;
         settingsViewMenu.Checked = true;
               }
            #endregion     //MENU EVENT HANDLERS
      #region MISC
      /// <summary>
      /// The Collect button's image and enabled state always change together.
      /// </summary>
      private void CollectEnableDisab( bool enable )
      {
         if( enable )
                  _collectMe.Image = Caltetix.Properties.Resources.IMG_COLLECT_BIG;
         else
                  _collectMe.Image = Caltetix.Properties.Resources.IMG_DWNLD_DISAB_BIG;
         _collectMe.Enabled = enable;
         _collectMe.Invalidate();
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Ends a collection on the UI thread. It shows msg and clears _collectingData, which stops
      /// the MonitorCollection loop, then sets IDLE, removes the collecting listener and swaps the
      /// bar back for the strip. It then restarts logging or monitoring if the logger's saved state
      /// says they were on.
      /// </summary>
      private void CollectionCleanUp( string msg )
      {
         CollectEnableDisab(    true );
         StatusLabel1 = msg;
         _collectingData = false;
         _status = statii.IDLE;

         DataLogger logger = Navigator.CurrentDataLogger;
         logger.RemoveListener("collecting");
         statusBar2.Visible = true;
         progressBar1.Visible = false;

         // Handle initial state
         if( logger.getSavedState().IsLoggingEnabled )
         {
            logger.DoStartLogging();
         }
         // Starting Monitoring
         if( logger.getSavedState().IsMonitoringEnabled )
         {
            logger.DoStartMonitoring();
         }
      }  /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Worker body for connecting. It refuses a logger with no sensors, connects, and disconnects
      /// again on a model mismatch. On an ID mismatch it asks whether to find a matching
      /// configuration, close, or continue. After a battery check it writes CONNECTED, then LOGGING
      /// and MONITORING when the device reports them. Its dialogs go through the Invoke helpers
      /// because this code runs off the UI thread.
      /// </summary>
      private void ConnectToLogger()
      {
         if( 0 == _currentDataLogger.Configuration.SensorList.Count )
         {
            ShowMessageBox( string.Format( "Datalogger, {0}, has {1}\n\n{2}", _currentDataLogger.getName(), 
                                                   "no sensor configurations defined!", 
                                                   "Sensor(s) must be defined before connecting to a datalogger" ), 
                                "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
            _status = statii.DISCONNECTED;
            return;
         }
         if( !( _currentDataLogger.connect() ) )    // Important to get config info
         {
            _status = statii.FAILED;
            Cursor.Current = Cursors.Default;
         }
         else
         {
            Thread.Sleep(5);
            string tmpStr;
            if(  !_currentDataLogger.isModelMatchingConfiguration() )
            {
               Thread.Sleep(5);
               ShowMessageBox( "The datalogger model that you are connecting to\n" + 
                                            "does NOT match the configuration value.\n" +
                                            "Verify datalogger selection in the Datalogger Settings.\n ", 
                                            "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Warning, 
                                            MessageBoxDefaultButton.Button1 );
               Program.Log.Warn( "CONNECT ERROR: Datalogger device model does NOT match logger configuration." );
               _status = statii.DISCONNECTED;
               _currentDataLogger.disconnect();
               return;
            }
            // Continuing after an ID mismatch falls through to the battery check with the
            // configuration as selected.
            if( !( _currentDataLogger.isIdMatchingConfiguration() ) )
            {
               Thread.Sleep(5);
               _status = statii.ID_MISMATCH;
               string[] sz3 = new string[3];
               sz3[0] = "Find match";
               sz3[1] = "Close Connection";
               sz3[2] = "Continue";
               string szMsg2 = "Data Logger ID does not match the selected logger configuration.\nPress <Find Match> to find a matching datalogger configuration in the current workspace,\nPress <Close Connection> to close this connection, or <Continue> to continue with the mis-matched\nconfiguration.\n";
               string szTitle = "Connection";
               // The dialog is shown on the UI thread while this worker waits for the answer, and
               // _status stays ID_MISMATCH meanwhile.
               DialogResult result = ShowOptionsBox( szMsg2 , szTitle, sz3, 2 );

            switch( result )
            {
               case DialogResult.OK: // "find match" processing
               Cursor.Current = Cursors.WaitCursor;
               tmpStr = _currentDataLogger.getId();
               // Find match searches the whole workspace for the connected device's Id. If it is
               // found, the connection is closed, the tree and navigator switch to that
               // configuration, and ConnectToLogger runs again on this thread with the new logger.
               DataLoggerConfig currentLogger = Program.Instance.WorkspaceMgr.CurrentWorkspace.findDataLogger( tmpStr );
               if( null == currentLogger )
               {
                  Cursor.Current = Cursors.Default;
                  ShowMessageBox( "Connected dataLogger not found in workspace.",
                           "Datalogger search", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
                  Thread.Sleep(100);
                  _status = statii.DISCONNECTED;
                  _currentDataLogger.disconnect();
               }
               else     // DataLogger cfg found, refresh nav tree and reconnect
               {
                  Thread.Sleep(100);
                  _status = statii.DISCONNECTED;
                  _currentDataLogger.disconnect();
                  _projectExplorer.SelectDataloggerNode( currentLogger );
                  Navigator.setCurrentDataLogger( _projectExplorer.CurrentLoggerConfig );
                  _currentDataLogger = Navigator.CurrentDataLogger;
                  _status = statii.CONNECTING;
                  ConnectToLogger();
               }
               return;
            case DialogResult.Yes: // "close" processing
               _status = statii.DISCONNECTED;
               _currentDataLogger.disconnect();
               return;
            case DialogResult.No: // "continue" processing
               break;
            } // switch
         } // !isIDMatching 
         
         Program.Log.Warn("Checking battery voltage");
               Cursor.Current = Cursors.Default;
         // A low battery only produces a warning; the connection goes ahead.
         if( _currentDataLogger.isBatteryVoltageLow() )
         {
            Program.Log.Warn("Low battery voltage detected");
            ShowMessageBox( "Battery voltage is too low.\nLogViewMobile may not be able to communicate with Datalogger.\nReplace battery to avoid a malfunction.",
                              "Low Battery Voltage Alert", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
         }
            // The one-second pauses match the timer interval, so a tick normally sees CONNECTED
            // and then LOGGING before the next value is written. The LOGGING case does not touch
            // the Connect button, so a tick that missed CONNECTED would leave it showing Connect.
            _status = statii.CONNECTED;

         if( _currentDataLogger.IsLoggingEnabled() )
         {
               Thread.Sleep(1000);
            _status = statii.LOGGING;

            if( _currentDataLogger.isMonitoringEnabled() )
            {
               Thread.Sleep(1000);
               _status = statii.MONITORING;
            }
         }
               Thread.Sleep(1000);
      }
      }  /* ---------------------------------------------------------------------------- */

      /// <summary>
      /// Writes DISCONNECTED whatever disconnect returned.
      /// </summary>
      private void DisconnectFromLogger()
      {
         bool success = _currentDataLogger.disconnect();
         _status = statii.DISCONNECTED;
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Enables or disables everything that needs a connected device. Monitor is only switched off
      /// here, never on; the LOGGING tick enables it, so monitoring is offered only while logging.
      /// </summary>
      private void EnableDisableLoggerFunctions( bool enab )
      {
         CollectEnableDisab( enab );
         LoggingEnableDisab( enab );
         if( !enab )
            MonitorEnableDisab( enab );
         FindMenuForEnabDisab( RESET_MEMORY, "", enab );
         FindMenuForEnabDisab( SET_TIME, "", enab );
         FindMenuForEnabDisab( ZERO_READ, "", enab );
         menuTermWindow.Enabled = enab;
         viewDataFileMenuItem.Enabled = enab;
         uploadSettingsMenu.Enabled = enab;
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Sets Enabled on every submenu entry whose caption equals caption1, and tries caption2 only
      /// if none matched. For example, LoggingEnableDisab passes Start Logging and Stop Logging, so
      /// the entry is found whichever caption it shows. An empty caption2 matches no entry.
      /// </summary>
      private void FindMenuForEnabDisab( string caption1, string caption2, bool enab )
      {
         bool found = false;
         int  tries = 0;
         string tCaption = caption1;
         do
               {
            foreach( MenuItem mI in dataloggerMenuItem.MenuItems )
                     {
               if( mI.Text == tCaption )
                     {
                  mI.Enabled = enab;
                  found = true;
                  }
                     }
            tCaption = caption2;
                }
         while( !found && ( ++tries < 2 ) ) ;
      } /* ---------------------------------------------------------------------------- */

      /// <summary>
      /// Sets the bar range. Calls from the collection thread are forwarded to the UI thread
      /// through Invoke, which waits until the range is set.
      /// </summary>
      private void InitProgressBar( int min, int max )
      {
			// InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
            if( this.InvokeRequired )
			{	
				InitProgressBarCallback d = new InitProgressBarCallback(InitProgressBar);
				this.Invoke(d, new object[] { min, max } );
			}
			else
			{	
				this.progressBar1.Minimum = min;
				this.progressBar1.Maximum = max;
			}
			} /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Delegate types for moving these helpers onto the UI thread. UpdateProgressBar reuses
      /// InitProgressBarCallback because it has the same two-int signature.
      /// </summary>
      private delegate void InitProgressBarCallback(int min,int max);
      private delegate DialogResult ShowMessageBoxCallback( string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultBtn );
      private delegate void ShowMessageCallback( string text, string caption );
      private delegate DialogResult ShowOptionsBoxCallback( string text, string caption, string[] buttonStrings, int defaultIdx );

      /// <summary>
      /// Enables or disables the Log button together with whichever logging caption the submenu
      /// currently shows.
      /// </summary>
      private void LoggingEnableDisab( bool enable )
      {
         if( enable )
                  _logMe.Image = Caltetix.Properties.Resources.IMG_LOGGING_START;
         else
                  _logMe.Image = Caltetix.Properties.Resources.IMG_LOGGING_DISAB;
         FindMenuForEnabDisab( LOGGING_START, LOGGING_STOP, enable );
         _logMe.Enabled = enable;
         _logMe.Invalidate();
      }

      /// <summary>
      /// Show how long since the last Monitor message was received from the datalogger.
      /// </summary>
      private void MonitorCollection()
      {
         // Watchdog run on the collection thread after the listener is added. It polls every 100
         // ms and ends when CollectionCleanUp clears _collectingData. It reports TIME_OUT when no
         // message has refreshed _collectionStartTime for longer than the tolerance.
         DataLogger dataLogger = Navigator.CurrentDataLogger;
         // Converts seconds to DateTime ticks at 10,000,000 per second, so a 30-second tolerance
         // gives 300,000,000. The product is an int, so it stays in range only for tolerances up
         // to 214 seconds.
         int tolerance = dataLogger.getDataCollectionResponseTolerance() * 1000 * 10000; // In seconds
         long delta = 0;
         
            // Starts the clock so the first wait is measured from now.
            _monitorMutex.WaitOne();
         _collectionStartTime = DateTime.Now.Ticks;  
            _monitorMutex.ReleaseMutex();
         
         while( _collectingData ) 
                  {
                  _monitorMutex.WaitOne();
                  delta = _collectionStartTime;
                  _monitorMutex.ReleaseMutex();
            if( ( DateTime.Now.Ticks - delta ) > tolerance ) 
                     {
                  // The next tick picks up TIME_OUT and runs CollectionCleanUp. The message box
                  // below blocks this thread until it is dismissed.
                  _collectionStatus = CollectionStatii.TIME_OUT;
               ShowMessageBox("Data collection ended before completion.\nRestart data collection to download remaining data.\n", 
                              "Data Collection Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
               Program.Log.Debug("Data collection timed-out.");
                  return;
                     }
               Thread.Sleep(100);
                  }
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Sets the Monitor button's image and state through UpdateButton, which re-aligns the
      /// buttons, and sets the matching submenu entry.
      /// </summary>
      private void MonitorEnableDisab( bool enable )
      {
         Image img = null;
         if( enable )
            img = Caltetix.Properties.Resources.IMG_MONITOR;
         else
            img = Caltetix.Properties.Resources.IMG_MONITOR_DISAB;

         UpdateButton( _monitorMe, img, "Monitor" );
         _monitorMe.Enabled = enable;
         FindMenuForEnabDisab( START_MONITORING, STOP_MONITORING, enable );
         _monitorMe.Invalidate();
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Chooses the failure text from the status handled before FAILED. Only stopping monitoring,
      /// connecting and starting logging have texts; any other earlier status, including one no
      /// tick saw, yields an empty text. For a failed connect it also resets the strip, clears
      /// _deviceConnected and shows a modal box.
      /// </summary>
      private string ParseFailure( statii prevStatus )
      {
         string tmpMsg = "";
         switch( prevStatus ) 
         {
         case statii.STOP_MONITORING:
            tmpMsg = "Failed to Stop Monitoring";
            break;
         case statii.CONNECTING:
            tmpMsg = "Device Failed to Connect!";
            statusBar2.Text = "            |           | ";
            _deviceConnected = false;
            // The timer is off while the modal box is open, because a Windows Forms timer keeps
            // ticking in the box's message loop and would run the tick handler again inside
            // itself.
            _timer1.Enabled = false;
            MessageBox.Show("Could not connect to DataLogger.\nCheck connections!", 
                                 "Connection not found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
            _timer1.Enabled = true;
            break;
         case statii.START_LOGGING:
            tmpMsg = "Logging Failed to Start!";
            statusBar2.Text = " CONNECTED  |           | ";
            break;
         } // switch
         return tmpMsg;
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Collection thread body. It first checks for memory wrap (2 = error; 1 = wrapped, which
      /// asks the user whether to continue), then starts an all-data or new-data collection and
      /// uses the returned array count as the progress maximum. It then registers a MonitorListener
      /// under collecting and blocks in MonitorCollection until the collection ends. Every early
      /// return writes FAILED, CANCELLED or DONE for the timer to clean up.
      /// </summary>
      private void ProcessDataCollectionRequest()
      {
         DataLogger dataLogger = Navigator.CurrentDataLogger;
         int result = -1;
         try
         { 
            result = dataLogger.verifyLoggerMemoryWrap();
         }
         catch( System.Exception )
         {
            _collectionStatus = CollectionStatii.FAILED;
            MainForm._collectionError = "Unable to verify memory wrap.";
            return;
         }

         if( 2 == result ) // Error
         {
            _collectionStatus = CollectionStatii.FAILED;
            MainForm._collectionError = "Unable to verify memory wrap.";
            return;
         }
         if( 1 == result ) // Memory has wrapped
         {
            DialogResult dResult = ShowMessageBox( "Datalogger memory has wrapped since the last collection.\nProper ordering of downloaded data arrays cannot be guaranteed.\n" +
                                          "Would you like to continue with the download?", "Data collection warning", 
                                          MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if( DialogResult.No == dResult )
            {
               _collectionStatus = CollectionStatii.CANCELLED;
               return;
            }
         }
         switch( dataLogger.getDataCollectionMode() )
         {
         case DataCollection.Type.ALL_DATA:
            try 
            {
               if( dataLogger.getConfiguration().DataFileModeType == DataFileMode.Type.APPEND_TO_THE_END )
               {
                  ShowMessageBox( "Collecting all data is not allowed while data file mode is set to APPEND.\nChange data collection mode to something other than APPEND in Datalogger settings", 
                              "Collect all data", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
                  _collectionStatus = CollectionStatii.CANCELLED;
                  return;
               }
               foreach( ArrayDataModel current in arrayDataModels )
               {
                  current.clear();
               }
               result = dataLogger.collectAllData();
            } 
            catch (System.Exception e)
            {
               Program.Log.Error("Unable to start data collection: ", e);
               _collectionStatus = CollectionStatii.FAILED;
               _collectionError = "Unable to start data collection";
               return;
            }

            break;
         case DataCollection.Type.NEW_DATA:
            try 
            {
               foreach( ArrayDataModel current in arrayDataModels )
               {
                  current.clear();
               }
               result = dataLogger.collectNewData();
               // Zero or fewer new arrays ends the request as DONE. _collectingData stays true so
               // the timer's COLLECTING case, which ignores ticks while the flag is false, still
               // runs the cleanup.
               if( result <= 0 )
               {
                  ShowMessageBox( "There are no new arrays since the last data collection!", 
                              "Collect new data", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1 );
                  _collectingData = true;
                  _collectionStatus = CollectionStatii.DONE;
                  _timer1.Enabled = true;
                  return;
               }
            } 
            catch (System.Exception e)
            {
               Program.Log.Error("Unable to start new data collection: " + e );
               _collectionStatus = CollectionStatii.FAILED;
               _collectionError = "Unable to start new data collection";
               return;
            }
            break;
         }
         // For example, 12 arrays give a bar range of 0 to 12. READING_DATA messages fill it, then
         // it refills while lines are saved.
         _arrays = result;
         InitProgressBar( 0, _arrays );

         _progress = 0;

         // Setup monitor listener ....
         _collectingData = dataLogger.addListener("collecting", new MonitorListener(dataLogger));
         // The registration result set the collecting flag just above; false means the listener
         // could not be added.
         if( !_collectingData )   
         {
            Program.Log.Debug("Could not start listener for data collection. Bye!");
            _collectionStatus = CollectionStatii.FAILED;
            _collectionError = "Could not start data collection monitor";
         } 
         else 
         {
            _timer1.Enabled = true;
            MonitorCollection();
         }
      } /* ---------------------------------------------------------------------------- */
      /*
       *  Prompt for new project name creation or existing project selection.
       */
      private string SelectNewProject( bool allowNew, string msg )
      {
         // Shows the project picker, which accepts a new name when allowNew is true. It returns
         // the chosen name, or an empty string unless the dialog closes with OK.
         ProjectConfig[] projs = _projectExplorer.CurrentWorkspaceConfig.getProjects();
         Caltetix.View.Dialog.ProjectSelectionDialog selectDialog = new Caltetix.View.Dialog.ProjectSelectionDialog( projs, allowNew, msg );
         DialogResult result = selectDialog.ShowDialog();
         if( DialogResult.OK != result )
            return "";
         return selectDialog.SelectedProject;
      }
      private void SetDataloggerMenuItemsState()
      {
      }  /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Does nothing before the explorer exists.
      /// </summary>
      private void ShowOrHideProjectExplorer( bool visible )
      {
         if( null == _projectExplorer )
            return;
         _projectExplorer.Visible = visible;
         _explorerTitle.Visible = visible;
      }  /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Message box callable from any thread. Off the UI thread it calls itself again through
      /// Invoke, which blocks the caller until the user answers and passes the answer back.
      /// </summary>
      private DialogResult ShowMessageBox( string msg, string title, MessageBoxButtons buttonsSelected, MessageBoxIcon icon, MessageBoxDefaultButton defaultBtn )
      {
         if( this.InvokeRequired )
            return (DialogResult)this.Invoke( new ShowMessageBoxCallback( this.ShowMessageBox ), new object[]{ msg, title, 
                                 buttonsSelected, icon, defaultBtn } );
         else
            return MessageBox.Show( msg, title, buttonsSelected, icon, defaultBtn );
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Same pattern without a result.
      /// </summary>
      private void ShowMessage( string text, string caption )
      {
         if( this.InvokeRequired )
            this.Invoke( new ShowMessageCallback( this.ShowMessage ), new object[] { text, caption } );
         else
            MessageBox.Show( text, caption );
      } /* ---------------------------------------------------------------------------- */ 
      /// <summary>
      /// Same pattern for the custom options dialog, which is disposed after it returns its result.
      /// </summary>
      private DialogResult ShowOptionsBox( string message, string title, string[] options, int defButtonIdx )
      {
         if( this.InvokeRequired )
            return (DialogResult)this.Invoke( new ShowOptionsBoxCallback( this.ShowOptionsBox ), new object[] { message, title, 
                                                   options, defButtonIdx } );
         else
         {
            ShowOptionsDialog showOptions = new ShowOptionsDialog( message, title, options, defButtonIdx );
            DialogResult result = showOptions.ShowDialog();
            showOptions.Dispose();
            return result;
         }
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// Worker body: writes LOGGING if the device starts logging and IDLE if it does not. The flag
      /// is set before the status is written.
      /// </summary>
      private void StartLogging()
      {
         Thread.Sleep(100);
         DataLogger logger = Navigator.CurrentDataLogger;
         statii tempStatus = statii.IDLE;
         if( logger.DoStartLogging() )
         {
            tempStatus = statii.LOGGING;
            _loggingEnabled = true;
         }
         _status = tempStatus;
      } /* StartLogging */
      /// <summary>
      /// Writes CONNECTED and clears the flag on success, and IDLE on failure.
      /// </summary>
      private void StopLogging()
      {
         Thread.Sleep(100);
         DataLogger logger = Navigator.CurrentDataLogger;
         statii tempStatus = statii.IDLE;
         if( logger.DoStopLogging() )
         {
            tempStatus = statii.CONNECTED;
            _loggingEnabled = false;
         }
         _status = tempStatus;
      } /* StopLogging */ 
      /// <summary>
      /// Takes one reading for the panel's first values, starts monitoring and registers a
      /// monitoring listener. _monitoringEnabled follows the registration result.
      /// </summary>
      private void StartMonitoring()
      {
         Thread.Sleep(100);
         DataLogger logger = Navigator.CurrentDataLogger;
         statii tempStatus = statii.IDLE;
         
         _initialRead = logger.DoSingleRead();    // For initial graph
         if( logger.DoStartMonitoring() ) 
         {
            tempStatus = statii.MONITORING;
            _monitoringEnabled = logger.addListener( "monitoring", new MonitorListener(logger) ); 
         }
         _status = tempStatus;
      } /* StartMonitoring */ 
      /// <summary>
      /// Unregisters the listener and clears the flag before the device call, so no further
      /// readings reach the panel. On success the next state follows the device: LOGGING if it
      /// still logs, else CONNECTED, else DISCONNECTED. On failure it writes FAILED, which
      /// ParseFailure reports as a failure to stop monitoring when a tick saw STOP_MONITORING.
      /// </summary>
      private void StopMonitoring()
      {
         Thread.Sleep(100);
         DataLogger logger = Navigator.CurrentDataLogger;
         logger.RemoveListener("monitoring");
         _monitoringEnabled = false;
         if( logger.DoStopMonitoring() )
         {
            if( logger.IsLoggingEnabled() )
            {
               _status = statii.LOGGING;
            }
            else if( logger.isConnected() )
            {
               _status = statii.CONNECTED;
            } 
            else
            {
               _status = statii.DISCONNECTED;
            }
         }
         else
            _status = statii.FAILED;
      } /* StopMonitoring */
      /// <param name="text"> If this instance is provided, refresh button text</param>
      private void UpdateButton( ImageButton btn, Image img, string text )
      {
         // Changes a button's caption unless text is empty and its image unless img is null. It
         // then re-centres all four buttons in their slots half a pad below the explorer.
         int deltaY = ScaleY(_pad);
         if( "" != text )      
            btn.UpdateText( text );

         if( null != img )
            btn.Image = img;

         int  tHgt = ScaleY(16);
            tHgt = _projectExplorer.Bottom + ( deltaY/2 );
         AlignButtons( ScaleX(_pad), tHgt );
         btn.Invalidate();
      } /* UpdateButton */
      /// <summary>
      /// Sets the bar to value on the UI thread. Values above the maximum are ignored, so with 5
      /// arrays a sixth line leaves the bar at 5. The second parameter only lets the method share
      /// the Invoke delegate type.
      /// </summary>
      private void UpdateProgressBar( int value, int dontCare ) // For Animaton
      {
         // InvokeRequired required compares the thread ID of the
			// calling thread to the thread ID of the creating thread.
			// If these threads are different, it returns true.
			if ( this.InvokeRequired )
			{	
				InitProgressBarCallback d = 
                  new InitProgressBarCallback(UpdateProgressBar);
				this.Invoke(d, new object[] { value, dontCare } );
			}
			else
			{	
            if( value <= progressBar1.Maximum )
               this.progressBar1.Value = value;
			}
      } /* UpdateProgressBar */
      /// <summary>
      /// Worker body for Upload Settings; it needs a configuration and a connected device, and
      /// records the logging state first. For LC2 models it compares the device's total-readings
      /// setting with the configuration and asks for confirmation before changing it, because the
      /// change resets memory. A failed reset aborts the upload. Otherwise it uploads the settings,
      /// restores the logging state and writes UPLOAD_DONE.
      /// </summary>
      private void UploadSettings()
      {
         DataLogger logger = Navigator.CurrentDataLogger;
         DataLoggerConfig loggerCfg = logger.getConfiguration();
         if( ( null != loggerCfg ) && ( _deviceConnected ) )  
         {
            // Logging is stopped for memory/format edits. Collection running?
            DataLoggerState state = logger.GetCurrentLoggingState();
            if( DataLoggerModel.DataLoggerModels.LC2 == loggerCfg.Model )
            {
               string total = logger.getReadingsTotal();
               TotalReadings.Type current = TotalReadings.Type.THOUSAND; // Doesn't matter as the following if will guard against total != loggerCFile.TotalReadingsType
               if( null != total )
               {
                  current = TotalReadings.fromString( total );   // get current datalogger total readings setting
               }
               if( current != loggerCfg.TotalReadingsType )
               {
                  // Get dialog confirmation
                              DialogResult confirm = ShowMessageBox( "Total readings value is being changed from " + total + 
                                 " to " + TotalReadings.getLoggerSetting( loggerCfg.TotalReadingsType )+ "." +
                                 "\nThis action will result in the loss of all stored data." +
                                 "\nPress OK if you want to make the change." +
                                 "\nPress Cancel to proceed without changing the Total Readings setting.",
                                 "Memory Format Change",
                                 MessageBoxButtons.OKCancel,
                                 MessageBoxIcon.Hand,
                                 MessageBoxDefaultButton.Button1);
                  // Confirming resets memory and the saved collection position, then applies the
                  // new total. The cast below assumes an LC2 logger object is a
                  // DataLoggerSingleChannel; any other type throws InvalidCastException.
                  if( DialogResult.OK == confirm )
                  {
                     if( !logger.resetMemory() )
                     {
                        ShowMessageBox( "Memory reset failed.\nAborting upload of settings",
                                 "Settings upload error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1); 
                        logger.RestoreLoggingState( state );  
                        _status = statii.UPLOAD_DONE;
                        return;
                     }
                     // Reset lastCollected date/time and the iterator
                     try
                     {
                        loggerCfg.LastCollectedDate = "";
                        loggerCfg.SetOrdinal(1);
                        loggerCfg.UserPosition = 1;
                        loggerCfg.save();
                     }
                     catch(CaltetixConfigurationException e)
                     {
                        Program.Log.Error("ERROR saving Datalogger configuration on memory reset", e);  
                     }
                     // Update logger TotalReadings after successful reset to make it the current configuration
                     ((Caltetix.Model.DataLoggerSingleChannel)logger).SetTotalReadings();
                  } // if OK
               } // if different setting
            } // isSingle  
            logger.uploadSettings();    // Process new settings
            logger.RestoreLoggingState( state );  
            _status = statii.UPLOAD_DONE;
         }
         else
         {
            ShowMessageBox( "Select Datalogger in the Project Explorer\nto open a new connection.",
                           "Datalogger not selected", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 );
         }
      }

      /// <summary>
      /// Opens the properties dialog for the object selected in the tree, chosen by the explorer's
      /// CurrentlyDisplaying, and updates the node text when the dialog changed the name. Each case
      /// casts the node Tag to its type, so the selection must agree with CurrentlyDisplaying. The
      /// datalogger and sensor dialogs also receive the parent node.
      /// </summary>
      public void EditExplorerElement()
      {
         string szCurrDisp = "";
         string szType = "";
         if( projectExplorerMenu.Checked )
            szCurrDisp = _projectExplorer.CurrentlyDisplaying;
         else
            szCurrDisp = _currentlyDisplaying;
         TreeNode node = _projectExplorer.CurrentNodeSelection;
         TreeNode parent = node.Parent;
         switch( _projectExplorer.CurrentlyDisplaying )
         {
         case "Workspace":
            szType = ( (WorkspaceConfig)node.Tag ).Name;
            WorkspacePropertiesDialog editWorkspace = new WorkspacePropertiesDialog( (WorkspaceConfig)node.Tag, node );
            editWorkspace.ShowDialog();
            if( ( (WorkspaceConfig)node.Tag ).Name != szType ) 
            {
               node.Text = ( (WorkspaceConfig)node.Tag ).Name;
            }
            break;
         case "Project":
            szType = ( (ProjectConfig)node.Tag ).Name;
            ProjectPropertiesDialog editProject = new ProjectPropertiesDialog( (ProjectConfig)node.Tag, node );
            editProject.ShowDialog();
            if( ( (ProjectConfig)node.Tag ).Name != szType ) 
            {
               node.Text = ( (ProjectConfig)node.Tag ).Name;
            }
            break;
         case "Datalogger":
            szType = ( (DataLoggerConfig)node.Tag ).Name;
            DataLoggerPropertiesDialog editLogger = 
                  new DataLoggerPropertiesDialog( _projectExplorer.CurrentLoggerConfig, parent, (ProjectConfig)parent.Tag );
            editLogger.ShowDialog();
            if( _projectExplorer.CurrentLoggerConfig.Name != szType ) 
            {
               node.Text = _projectExplorer.CurrentLoggerConfig.Name;
            }
            break;
         case "Sensor":
            szType = ( (SensorConfig)node.Tag ).Name;
            int sensorIdx = ((SensorConfig)node.Tag).SensorIndex;
            SensorPropertiesDialog editSensor = 
                  new SensorPropertiesDialog( parent, _projectExplorer.CurrentLoggerConfig, sensorIdx );
            editSensor.ShowDialog();
            if( ( (SensorConfig)node.Tag ).Name != szType ) 
            {
               node.Text = ( (SensorConfig)node.Tag ).Name;
            }
            break;
         default:
            break;
         }
         Visible = true;
      } /* ---------------------------------------------------------------------------- */
      /// <summary>
      /// After the workspace dialog returns OK, rebuilds the tree from the workspace the manager
      /// now reports, with the workspace itself selected.
      /// </summary>
      public void SwitchWorkspace()
      {
         WorkspaceSelectionDialog switchDialog = new WorkspaceSelectionDialog( Program.ProductName, false );
         DialogResult result = switchDialog.ShowDialog();
         if( DialogResult.OK == result )
         {
            WorkspaceConfig workspace = Program.Instance.WorkspaceMgr.CurrentWorkspace;
            _projectExplorer.RestoreTree( workspace, workspace );
            Visible = true;
         }
      } /* ---------------------------------------------------------------------------- */
      #endregion  // MISC

      #region Windows Form Designer generated code
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing && ( components != null ) )
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      /// <summary>
      /// Required method for Designer support.
      /// </summary>
      private void InitializeComponent()
      {
         this.menuStrip1 = new System.Windows.Forms.MainMenu();
         this.fileToolStripMenuItem = new System.Windows.Forms.MenuItem();
         this.switchWorkspaceMenu = new System.Windows.Forms.MenuItem();
         this.viewDataFileMenuItem = new System.Windows.Forms.MenuItem();
         this.uploadSettingsMenu = new System.Windows.Forms.MenuItem();
         this.menuItemImport = new System.Windows.Forms.MenuItem();
         this.menuItemImportDataLogger = new System.Windows.Forms.MenuItem();
         this.menuItemImportProject = new System.Windows.Forms.MenuItem();
         this.menuItemExport = new System.Windows.Forms.MenuItem();
         this.menuItemExportDataFile = new System.Windows.Forms.MenuItem();
         this.menuItemExportDataLogger = new System.Windows.Forms.MenuItem();
         this.menuItemExportProject = new System.Windows.Forms.MenuItem();
         this.menuItem3 = new System.Windows.Forms.MenuItem();
         this.menuDeleteProject = new System.Windows.Forms.MenuItem();
         this.menuDeleteLogger = new System.Windows.Forms.MenuItem();
         this.exitToolStripMenuItem = new System.Windows.Forms.MenuItem();
         this.menuMenuItems = new System.Windows.Forms.MenuItem();
         this.menuPrevWindow = new System.Windows.Forms.MenuItem();
         this.projectExplorerMenu = new System.Windows.Forms.MenuItem();
         this.settingsViewMenu = new System.Windows.Forms.MenuItem();
         this.menuTermWindow = new System.Windows.Forms.MenuItem();
         this.menuItem1 = new System.Windows.Forms.MenuItem();
         this.dataloggerMenuItem = new System.Windows.Forms.MenuItem();
         this.connectToDeviceToolStripMenuItem = new System.Windows.Forms.MenuItem();
         this.loggingMenuItem = new System.Windows.Forms.MenuItem();
         this.monitoringMenuItem = new System.Windows.Forms.MenuItem();
         this.zeroReadingMenuItem = new System.Windows.Forms.MenuItem();
         this.setTimeMenuItem = new System.Windows.Forms.MenuItem();
         this.resetMemoryMenuItem = new System.Windows.Forms.MenuItem();
         this.menuItem4 = new System.Windows.Forms.MenuItem();
         this.menuItem2 = new System.Windows.Forms.MenuItem();
         this.aboutToolStripMenuItem = new System.Windows.Forms.MenuItem();
         this.timer1 = new System.Windows.Forms.Timer();
         this.statusLabel = new System.Windows.Forms.Label();
         this.statLabel2 = new System.Windows.Forms.Label();
         this.progressBar1 = new System.Windows.Forms.ProgressBar();
         this.statusBar2 = new System.Windows.Forms.TextBox();
         System.Windows.Forms.MenuItem editSettingsMenuItem = new System.Windows.Forms.MenuItem();
         this.SuspendLayout();
         // 
         // editSettingsMenuItem
         // 
         editSettingsMenuItem.Text = "Edit Settings";
         editSettingsMenuItem.Click += new System.EventHandler(this.editSettingsMenuItem_Click);
         // 
         // menuStrip1
         // 
         this.menuStrip1.MenuItems.Add(this.fileToolStripMenuItem);
         this.menuStrip1.MenuItems.Add(this.menuMenuItems);
         // 
         // fileToolStripMenuItem
         // 
         this.fileToolStripMenuItem.MenuItems.Add(this.switchWorkspaceMenu);
         this.fileToolStripMenuItem.MenuItems.Add(this.viewDataFileMenuItem);
         this.fileToolStripMenuItem.MenuItems.Add(this.uploadSettingsMenu);
         this.fileToolStripMenuItem.MenuItems.Add(this.menuItemImport);
         this.fileToolStripMenuItem.MenuItems.Add(this.menuItemExport);
         this.fileToolStripMenuItem.MenuItems.Add(this.menuItem3);
         this.fileToolStripMenuItem.MenuItems.Add(this.exitToolStripMenuItem);
         this.fileToolStripMenuItem.Text = "&File";
         // 
         // switchWorkspaceMenu
         // 
         this.switchWorkspaceMenu.Text = "Switch Workspace";
         this.switchWorkspaceMenu.Click += new System.EventHandler(this.switchWorkspaceMenu_Click);
         // 
         // viewDataFileMenuItem
         // 
         this.viewDataFileMenuItem.Text = "View Data File";
         this.viewDataFileMenuItem.Click += new System.EventHandler(this.viewDataFileMenuItem_Click);
         // 
         // uploadSettingsMenu
         // 
         this.uploadSettingsMenu.Text = "Upload Settings";
         // 
         // menuItemImport
         // 
         this.menuItemImport.MenuItems.Add(this.menuItemImportDataLogger);
         this.menuItemImport.MenuItems.Add(this.menuItemImportProject);
         this.menuItemImport.Text = "Import";
         // 
         // menuItemImportDataLogger
         // 
         this.menuItemImportDataLogger.Text = "DataLogger";
         // 
         // menuItemImportProject
         // 
         this.menuItemImportProject.Text = "Project";
         // 
         // menuItemExport
         // 
         this.menuItemExport.MenuItems.Add(this.menuItemExportDataFile);
         this.menuItemExport.MenuItems.Add(this.menuItemExportDataLogger);
         this.menuItemExport.MenuItems.Add(this.menuItemExportProject);
         this.menuItemExport.Text = "Export";
         // 
         // menuItemExportDataFile
         // 
         this.menuItemExportDataFile.Text = "Data File";
         this.menuItemExportDataFile.Click += new System.EventHandler(this.menuItemExportDataFile_Click);
         // 
         // menuItemExportDataLogger
         // 
         this.menuItemExportDataLogger.Text = "DataLogger";
         this.menuItemExportDataLogger.Click += new System.EventHandler(this.menuItemExportDataLogger_Click);
         // 
         // menuItemExportProject
         // 
         this.menuItemExportProject.Text = "Project";
         this.menuItemExportProject.Click += new System.EventHandler(this.menuItemExportProject_Click);
         // 
         // menuItem3
         // 
         this.menuItem3.MenuItems.Add(this.menuDeleteProject);
         this.menuItem3.MenuItems.Add(this.menuDeleteLogger);
         this.menuItem3.Text = "Delete";
         // 
         // menuDeleteProject
         // 
         this.menuDeleteProject.Text = "Project";
         this.menuDeleteProject.Click += new System.EventHandler(this.menuDeleteProject_Click);
         // 
         // menuDeleteLogger
         // 
         this.menuDeleteLogger.Text = "DataLogger";
         this.menuDeleteLogger.Click += new System.EventHandler(this.menuDeleteLogger_Click);
         // 
         // exitToolStripMenuItem
         // 
         this.exitToolStripMenuItem.Text = "E&xit";
         this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
         // 
         // menuMenuItems
         // 
         this.menuMenuItems.MenuItems.Add(this.menuPrevWindow);
         this.menuMenuItems.MenuItems.Add(this.projectExplorerMenu);
         this.menuMenuItems.MenuItems.Add(this.settingsViewMenu);
         this.menuMenuItems.MenuItems.Add(this.menuTermWindow);
         this.menuMenuItems.MenuItems.Add(this.menuItem1);
         this.menuMenuItems.MenuItems.Add(this.dataloggerMenuItem);
         this.menuMenuItems.MenuItems.Add(this.menuItem4);
         this.menuMenuItems.MenuItems.Add(editSettingsMenuItem);
         this.menuMenuItems.MenuItems.Add(this.menuItem2);
         this.menuMenuItems.MenuItems.Add(this.aboutToolStripMenuItem);
         this.menuMenuItems.Text = "Application";
         // 
         // menuPrevWindow
         // 
         this.menuPrevWindow.Text = "Previous Panel";
         this.menuPrevWindow.Click += new System.EventHandler(this.menuPrevWindow_Click);
         // 
         // projectExplorerMenu
         // 
         this.projectExplorerMenu.Checked = true;
         this.projectExplorerMenu.Text = "Project Explorer";
         this.projectExplorerMenu.Click += new System.EventHandler(this.projectExplorerMenu_Click);
         // 
         // settingsViewMenu
         // 
         this.settingsViewMenu.Checked = true;
         this.settingsViewMenu.Text = "Settings View";
         this.settingsViewMenu.Click += new System.EventHandler(this.settingsViewMenu_Click);
         // 
         // menuTermWindow
         // 
         this.menuTermWindow.Text = "Terminal Window";
         this.menuTermWindow.Click += new System.EventHandler(this.menuTermWindow_Click);
         // 
         // menuItem1
         // 
         this.menuItem1.Text = "-";
         // 
         // dataloggerMenuItem
         // 
         this.dataloggerMenuItem.Enabled = false;
         this.dataloggerMenuItem.MenuItems.Add(this.connectToDeviceToolStripMenuItem);
         this.dataloggerMenuItem.MenuItems.Add(this.loggingMenuItem);
         this.dataloggerMenuItem.MenuItems.Add(this.monitoringMenuItem);
         this.dataloggerMenuItem.MenuItems.Add(this.zeroReadingMenuItem);
         this.dataloggerMenuItem.MenuItems.Add(this.setTimeMenuItem);
         this.dataloggerMenuItem.MenuItems.Add(this.resetMemoryMenuItem);
         this.dataloggerMenuItem.Text = "Datalogger";
         // 
         // connectToDeviceToolStripMenuItem
         // 
         this.connectToDeviceToolStripMenuItem.Text = "Connect to Device";
         // 
         // loggingMenuItem
         // 
         this.loggingMenuItem.Text = LOGGING_START;
         // 
         // monitoringMenuItem
         // 
         this.monitoringMenuItem.Text = START_MONITORING;
         // 
         // zeroReadingMenuItem
         // 
         this.zeroReadingMenuItem.Text = ZERO_READ;
         // 
         // setTimeMenuItem
         // 
         this.setTimeMenuItem.Text = SET_TIME;
         // 
         // resetMemoryMenuItem
         // 
         this.resetMemoryMenuItem.Text = RESET_MEMORY;
         // 
         // menuItem4
         // 
         this.menuItem4.Text = "-";
         // 
         // menuItem2
         // 
         this.menuItem2.Text = "-";
         // 
         // aboutToolStripMenuItem
         // 
         this.aboutToolStripMenuItem.Text = "About LogView Mobile";
         // 
         // statusLabel
         // 
         this.statusLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.statusLabel.ForeColor = System.Drawing.SystemColors.Highlight;
         this.statusLabel.Location = new System.Drawing.Point(-1, 228);
         this.statusLabel.Name = "statusLabel";
         this.statusLabel.Size = new System.Drawing.Size(239, 18);
         // 
         // statLabel2
         // 
         this.statLabel2.ForeColor = System.Drawing.SystemColors.Highlight;
         this.statLabel2.Location = new System.Drawing.Point(-1, 212);
         this.statLabel2.Name = "statLabel2";
         this.statLabel2.Size = new System.Drawing.Size(240, 16);
         // 
         // progressBar1
         // 
         this.progressBar1.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.progressBar1.Location = new System.Drawing.Point(0, 200);
         this.progressBar1.Name = "progressBar1";
         this.progressBar1.Size = new System.Drawing.Size(240, 20);
         // 
         // statusBar2
         // 
         this.statusBar2.Anchor = System.Windows.Forms.AnchorStyles.None;
         this.statusBar2.Location = new System.Drawing.Point(-2, 173);
         this.statusBar2.Multiline = true;
         this.statusBar2.Name = "statusBar2";
         this.statusBar2.ReadOnly = true;
         this.statusBar2.Size = new System.Drawing.Size(240, 18);
         this.statusBar2.TabIndex = 4;
         this.statusBar2.Text = "";
         // 
         // MainForm
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.ClientSize = new System.Drawing.Size(240, 268);
         this.Controls.Add(this.statusBar2);
         this.Controls.Add(this.progressBar1);
         this.Controls.Add(this.statLabel2);
         this.Controls.Add(this.statusLabel);
         this.KeyPreview = true;
         this.Menu = this.menuStrip1;
         this.MinimizeBox = false;
         this.Name = "MainForm";
         this.Text = "LogView Mobile";
         this.Load += new System.EventHandler(this.Form1_Load);
         this.ResumeLayout(false);
      }
      #endregion
    } /* ---------------------------------------------------------------------------- */
}
