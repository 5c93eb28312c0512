/*
 * Drives the data jobs of collecting, viewing and exporting against real files in a scratch
 * workspace. SingleChannelLogger makes the logger the other tests start from. WriteDataFile writes
 * data lines through the program's own DataFileHandler, so the viewer and export read the same
 * form a collection stores. The collection test talks to a StandInLogger over a serial port and
 * waits on MainForm's static collection state. The export tests reach non-public members of
 * DataExportDialog through reflection and through ConfigurationJobTests.Call and Field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Caltetix.Comm;
using Caltetix.Controller;
using Caltetix.Model;
using Caltetix.View;
using Caltetix.View.Dialog;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    // Collect, view a data file, export a data file.
    public class DataJobTests
    {
        /// <summary>
        /// Static is included because the collection state lives in MainForm's static fields.
        /// </summary>
        static readonly BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        /// <summary>
        /// Makes workspace "WS" with one project and one LC2 logger, and saves the logger's date
        /// and time formats, which the export output and column headers follow.
        /// </summary>
        static DataLoggerConfig SingleChannelLogger(TestWorkspace tw)
        {
            tw.AddWorkspace("WS");
            DataLoggerConfig cfg = tw.AddLogger(tw.AddProject("proj_1", "P1"), "L1");
            cfg.Model = DataLoggerModel.DataLoggerModels.LC2;
            // the formats the Data Collection settings store
            cfg.DateFormatType = DateFormat.Type.DATE_FORMAT_JULIAN;
            cfg.TimeFormatType = TimeFormat.Type.HOUR_MINUTE;
            cfg.save();
            return cfg;
        }

        // a data file in the collection's storage form, written by the program's own file handler
        static string WriteDataFile(DataLoggerConfig cfg)
        {
            // The folder may not exist yet for a fresh logger.
            Directory.CreateDirectory(cfg.DataPath);
            // DataPath is used as a prefix with no separator added, so the file lands inside the
            // logger's data folder.
            string file = cfg.DataPath + "L1_20261213_120000.dat";
            // The second argument is passed as true each time a new file is written here.
            Caltetix.util.DataFileHandler writer = new Caltetix.util.DataFileHandler(file, true);
            // Eight fields per line, in the order of the viewer header used below: logger id,
            // date, time, battery, logger temperature, reading, temperature, array number.
            writer.writeLine("L1,2026347,12:55:14,3.30,22.9,2492.452,20.9,1");
            writer.writeLine("L1,2026347,12:56:14,3.30,22.9,2492.283,20.9,2");
            writer.close();
            return file;
        }

        [Fact]
        public void CollectAllDataWritesTheDataFileAndHistory()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                DataLoggerConfig cfg = SingleChannelLogger(tw);
                using (StandInLogger standIn = StandInLogger.Start("LC2", cfg.Id, arrays: 3))
                {
                    // as the logger's Connection and Data Collection settings
                    cfg.ConnType = ConnectionType.SERIAL_PORT_CONNECTION;
                    cfg.ConnDirectPort = standIn.Port;
                    cfg.DataFileModeType = DataFileMode.Type.WRITE_TO_NEW_FILE;
                    cfg.DataCollectionType = DataCollection.Type.ALL_DATA;
                    cfg.save();

                    // as MainForm: ConnectToLogger, then ProcessDataCollectionRequest with its MonitorListener
                    Navigator.setCurrentDataLogger(cfg);
                    DataLogger logger = Navigator.CurrentDataLogger;
                    // connect must succeed before any other call on the logger.
                    Assert.True(logger.connect());
                    Assert.Equal(0, logger.verifyLoggerMemoryWrap());
                    // collectAllData returns the number of arrays to collect, 3 here.
                    Assert.Equal(3, logger.collectAllData());

                    FieldInfo status = typeof(MainForm).GetField("_collectionStatus", Hidden);
                    // The status enum is nested and not public, so its value is parsed through the
                    // field's own type.
                    status.SetValue(null, Enum.Parse(status.FieldType, "INITIALIZING"));
                    // The listener is expected to act while this static flag is set, so it is set
                    // before the listener is added.
                    typeof(MainForm).GetField("_collectingData", Hidden).SetValue(null, true);
                    // MonitorListener is a private nested type, created by reflection with the
                    // logger as its constructor argument.
                    Type listener = typeof(MainForm).GetNestedType("MonitorListener", BindingFlags.NonPublic);
                    logger.addListener("collecting", (IConnectionListener)Activator.CreateInstance(listener, logger));
                    // Polls every 100 ms, up to 300 times, which is about 30 seconds, until the
                    // listener reports DONE. The asserts below catch a timeout.
                    for (int i = 0; i < 300 && status.GetValue(null).ToString() != "DONE"; i++)
                        Thread.Sleep(100);
                    // The static flag is reset before disconnecting so the state does not carry
                    // into other tests.
                    typeof(MainForm).GetField("_collectingData", Hidden).SetValue(null, false);
                    logger.RemoveListener("collecting");
                    logger.disconnect();

                    // Read as Unicode, the encoding DataFileHandler is expected to write. Empty
                    // pieces are dropped, so a trailing newline adds no row.
                    string[] rows = File.ReadAllText(cfg.DataPath + cfg.DataFileName, Encoding.Unicode).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    // One row per collected array. The last row ends with array number 3.
                    Assert.Equal(3, rows.Length);
                    Assert.StartsWith("L1,", rows[0]);
                    Assert.EndsWith(",3", rows[2]);
                    // history.xml in the data folder must name the file just written.
                    Assert.Contains(cfg.DataFileName, File.ReadAllText(cfg.DataPath + "history.xml"));
                    // The test expects 4 as the stored position after three arrays, as read back
                    // from the logger's file.
                    Assert.Equal(4, DataLoggerConfig.createFromConfiguration(cfg.FullPath).UserPosition);
                }
            }
        }

        /// <summary>
        /// The viewer splits each line of the file into the columns of the given header.
        /// </summary>
        [Fact]
        public void ViewerReadsACollectedDataFile()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                string file = WriteDataFile(SingleChannelLogger(tw));

                // as DataFileViewer's View menu for a single-channel logger
                string[] header = "Logger ID,Julian Date,Time,Battery (V),Logger Temp.,Reading1,Temp.1,Array #".Split(',');
                // Arguments: file, logger name, column headers, column widths and the field
                // separator.
                BelveLio.Dialogs.DataViewer viewer = new BelveLio.Dialogs.DataViewer(file, "L1", header, new[] { 65, 70, 50, 70, 82, 55, 55, 50 }, ',');

                // Two lines in the file give two arrays of eight fields each. Fields keep their
                // order, so index 2 is the time and index 7 the array number.
                Assert.Equal(2, viewer.Arrays.Count);
                Assert.Equal(8, viewer.Arrays[1].Length);
                Assert.Equal("12:56:14", viewer.Arrays[1][2]);
                Assert.Equal("2", viewer.Arrays[1][7]);
                viewer.Dispose();
            }
        }

        [Fact]
        public void ViewerReadsTheDataFileOfALoggerWithADotInItsNameInAGermanCulture()
        {
            // The thread culture is saved so that the finally block restores it even when an
            // assert fails.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as its decimal separator, so a number formatted there
            // would clash with the comma field separator.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (TestWorkspace tw = new TestWorkspace())
                {
                    // a line as writeData writes it for a logger named Pz.1
                    string file = tw.Root + "\\Pz.1_20261213_120000.dat";
                    Caltetix.util.DataFileHandler writer = new Caltetix.util.DataFileHandler(file, true);
                    writer.writeLine("Pz.1,2026347,12:55:14,3.30,22.9,2492.452,20.9,1");
                    writer.close();

                    string[] header = "Logger ID,Julian Date,Time,Battery (V),Logger Temp.,Reading1,Temp.1,Array #".Split(',');
                    BelveLio.Dialogs.DataViewer viewer = new BelveLio.Dialogs.DataViewer(file, "Pz.1", header, new[] { 65, 70, 50, 70, 82, 55, 55, 50 }, ',');

                    Assert.Equal("Pz.1", viewer.Arrays[0][0]);
                    // The logger name with its dot stays whole in field 0. The reading 2492.452
                    // shows as "2492,5", one decimal with the German comma.
                    Assert.Equal("2492,5", viewer.Arrays[0][5]);
                    viewer.Dispose();
                }
            }
            finally
            {
                // Other tests on this thread must not run in German culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // an LC2x4 logger with the export's data separator stored on it
        static DataLogger MultiChannelLogger(TestWorkspace tw, string separator)
        {
            // Starts from the LC2 logger and changes its model and separator on the config object
            // only, with no save.
            DataLoggerConfig cfg = SingleChannelLogger(tw);
            cfg.Model = DataLoggerModel.DataLoggerModels.LC2x4;
            cfg.ExportSeparatorChar = separator;
            return DataLoggerFactory.createDataLogger(cfg);
        }

        // records collected after an export with another separator are still stored comma-separated
        [Fact]
        public void CollectAfterASemicolonExportStoresCommas()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                DataLogger logger = MultiChannelLogger(tw, "Semicolon");
                // ID,YYYY,DDD,HHMM,SS,battery,logger temp,readings,temperatures,array number
                string message = "L1,2026,348,0206,41,3.30,22.9,2492.452,2493.1,2494.2,2495.3,20.9,21.0,21.1,21.2,1";
                // The stored form of a raw message, as collection writes it.
                string stored = logger.convertMessageToDataArrayForStorage(message).toString();
                // The export of that record uses the logger's Semicolon separator.
                Assert.Contains(";", logger.convertDataFileRecordForExport(stored, DateFormat.Type.DATE_FORMAT_JULIAN, TimeFormat.Type.HOUR_MINUTE));
                // A second conversion after the export gives the same stored text, so storage
                // stays comma-separated whatever the export separator is.
                Assert.Equal(stored, logger.convertMessageToDataArrayForStorage(message).toString());
            }
        }

        // an LC2x4 record exported in Month-Day format: year, month and day in the three columns getHeaders names
        [Fact]
        public void MultiChannelExportInMonthDayFormatHasThreeDateColumns()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                DataLogger logger = MultiChannelLogger(tw, "Comma");
                // A record in stored form: a combined Julian date field and a time with colons.
                string record = "L1,2026348,02:06:41,3.30,22.9,2492.452,2493.1,2494.2,2495.3,20.9,21.0,21.1,21.2,1";

                // Both month-day formats name three date columns after the logger name.
                Assert.StartsWith("Logger Name, Year, Month, Day,", logger.getHeaders(DateFormat.Type.DATE_FORMAT_MMDD, TimeFormat.Type.HOUR_MINUTE));
                Assert.StartsWith("Logger Name, Year, Month, Day,", logger.getHeaders(DateFormat.Type.YEAR_SEPARATOR_MONTH_SEPARATOR_DAY, TimeFormat.Type.HOUR_MINUTE));
                // The export splits the stored Julian date into year, month and day fields.
                Assert.StartsWith("L1,2026,12,14,", logger.convertDataFileRecordForExport(record, DateFormat.Type.DATE_FORMAT_MMDD, TimeFormat.Type.HOUR_MINUTE));
            }
        }

        // Export Data File of one file to a folder that already holds it: Cancel, the third of its options, skips it
        [Fact]
        public void CancelAtOverwriteSkipsTheOneFileExported()
        {
            // Runs the export's destination step for one file whose CSV already sits in the export
            // folder, and answers the overwrite prompt with its third button.
            using (TestWorkspace tw = new TestWorkspace())
            {
                DataLoggerConfig cfg = SingleChannelLogger(tw);
                // The data file name is stored on the config, which UpdateFileHistory records in
                // history.xml.
                cfg.DataFileName = Path.GetFileName(WriteDataFile(cfg));
                cfg.ExportLocation = tw.Root + "\\";
                DataLogger logger = DataLoggerFactory.createDataLogger(cfg);
                // as a collection records the file in history.xml
                ConfigurationJobTests.Call(logger, "UpdateFileHistory");
                // The existing target file that triggers the overwrite prompt.
                File.WriteAllText(tw.Root + "\\L1_20261213_120000.csv", "kept");
                // A Windows Forms timer ticks through the UI message loop. While the prompt is
                // shown modally, its loop runs these ticks, so the button can be pressed from
                // here.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // Looks for the options prompt among the open forms and clicks its third
                    // button, Cancel.
                    foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                        if (f is BelveLio.Dialogs.ShowOptionsDialog)
                        {
                            ((System.Windows.Forms.Button[])ConfigurationJobTests.Field(f, "_myButtons"))[2].PerformClick();
                            // Stops after one click. The timer keeps ticking until it is disposed,
                            // but no prompt is left to find.
                            return;
                        }
                };
                using (MainForm mainForm = TestWorkspace.StartProgram(tw.Manager))
                using (DataExportDialog dialog = new DataExportDialog(null, "Export", logger))
                {
                    // The list of files to export is set straight into the private field, as the
                    // file list would fill it.
                    typeof(DataExportDialog).GetField("exportFiles", Hidden).SetValue(dialog, new List<string> { "L1_20261213_120000.dat" });
                    timer.Start();
                    // Called with the target extension. It returns one entry per file to export.
                    List<string> destFiles = (List<string>)typeof(DataExportDialog).GetMethod("GetDestinationFiles", Hidden).Invoke(dialog, new object[] { ".csv" });
                    timer.Dispose();
                    // The one entry is null, which marks the cancelled file as skipped.
                    Assert.Null(Assert.Single(destFiles));
                }
            }
        }

        /// <summary>
        /// Exports one data file to CSV with separator Comma and a header line, through the private
        /// nested ExportFilesWrapper.
        /// </summary>
        [Fact]
        public void ExportWritesCsvWithAColumnHeader()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                DataLoggerConfig cfg = SingleChannelLogger(tw);
                string source = WriteDataFile(cfg);
                string folder = tw.Root + "\\export\\";
                Directory.CreateDirectory(folder);

                // as DataExportDialog's Export menu: the options go into the config, then its ExportFilesWrapper runs
                cfg.ExportLocation = folder;
                cfg.ExportFileFormat = "CSV";
                cfg.ExportSeparatorChar = "Comma";
                cfg.IsWriteFileHeadersEnabled = true;
                DataLogger logger = DataLoggerFactory.createDataLogger(cfg);
                Type wrapper = typeof(DataExportDialog).GetNestedType("ExportFilesWrapper", BindingFlags.NonPublic);
                // Constructor arguments: the logger, source file names, destination paths, and
                // null for the last parameter.
                object export = Activator.CreateInstance(wrapper, logger, new List<string> { Path.GetFileName(source) }, new List<string> { folder + "L1_20261213_120000.csv" }, null);
                wrapper.GetMethod("ExportFiles").Invoke(export, null);

                // Read as Unicode. A header line and two data lines give three lines.
                string[] lines = File.ReadAllText(folder + "L1_20261213_120000.csv", Encoding.Unicode).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(3, lines.Length);
                // The header follows the Julian format, with the year and the day in separate
                // columns.
                Assert.StartsWith("Logger Name, Year, Julian Day", lines[0]);
                // The first data line with its date split into year and day, its time into
                // hour-minute and seconds, and its fields comma-separated.
                Assert.Equal("L1,2026,347,1255,14,3.30,22.9,2492.452,20.9,1", lines[1]);
            }
        }
    }
}
