/*
 * Runs zero reading, set time, reset memory, upload settings and the readings total on a
 * DataLogger connected to a StandInLogger, then checks the result by querying StandInLogger after
 * disconnecting. Connect gives the logger a 4000 gauge with known conversion values on its first
 * channel and saves both the sensor and the config. It then makes the config Navigator's current
 * logger and connects. ZeroReadDialog keeps _currentSensorIndex and _doneZeroRead in static fields
 * that outlive a dialog. The dialog tests set those fields through reflection to reproduce an
 * earlier dialog, then build a new dialog and call its private handlers by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Caltetix.Controller;
using Caltetix.Model;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
    // Zero reading, set time, reset memory, upload settings, as the Datalogger and
    // File menus run them on the logger the Navigator holds.
    public class LoggerSettingsTests
    {
        // a logger as the settings dialogs save it, its first channel a 4000 gauge, connected to the stand-in
        static DataLogger Connect(TestWorkspace tw, StandInLogger standIn, DataLoggerModel.DataLoggerModels model)
        {
            tw.AddWorkspace("WS");
            DataLoggerConfig cfg = tw.AddLogger(tw.AddProject("proj_1", "P1"), "L1");
            cfg.Model = model;
            cfg.ConnType = ConnectionType.SERIAL_PORT_CONNECTION;
            cfg.ConnDirectPort = standIn.Port;
            // The single interval and the Julian date and hour-minute time formats are set before
            // the save, so every test starts from these values.
            cfg.IsSingleIntervalEnabled = true;
            cfg.DateFormatType = DateFormat.Type.DATE_FORMAT_JULIAN;
            cfg.TimeFormatType = TimeFormat.Type.HOUR_MINUTE;
            SensorConfig sensor = cfg.SensorList[0];
            sensor.Model = SensorModel.SensorModels.GAGE_4000;
            sensor.OutputCalcType = OutputCalculation.Type.R1_MINUS_R0;
            sensor.GageFactor = 0.25;
            // Zero reading 2400 and gauge factor 0.25 are the sensor's own conversion. The
            // zero-reading test expects them back on the logger afterwards.
            sensor.ZeroReading = 2400;
            // The sensor and the config are both saved before Navigator builds the DataLogger, and
            // Connect asserts that connect succeeded.
            sensor.save();
            cfg.save();
            Navigator.setCurrentDataLogger(cfg);
            Assert.True(Navigator.CurrentDataLogger.connect());
            return Navigator.CurrentDataLogger;
        }

        [Fact]
        public void ZeroReadingReturnsTheRawReading()
        {
            using (TestWorkspace tw = new TestWorkspace())
            using (StandInLogger standIn = StandInLogger.Start("LC2", "ID1"))
            {
                DataLogger logger = Connect(tw, standIn, DataLoggerModel.DataLoggerModels.LC2);
                // result[0] must equal field 7 of the stored array, parsed as a double, and
                // result[1] must equal field 8 as text.
                List<string> result = logger.calibrateBaseReadings(logger.getConfiguration().getSensorList());
                logger.disconnect();

                // the logger read with zero reading 0 and gauge factor 1 stored the raw reading (field 7 of its array)
                standIn.Ask("P1");
                // The reply is split on CRLF, and its second line is taken as the stored array's
                // comma-separated fields. The "G" query then must show ZR 2400.0 and GF 0.25
                // restored.
                string[] array = standIn.Ask("D1").Split(new[] { "\r\n" }, StringSplitOptions.None)[1].Split(',');
                Assert.Equal(double.Parse(array[7], CultureInfo.InvariantCulture), double.Parse(result[0], CultureInfo.InvariantCulture));
                Assert.Equal(array[8], result[1]);
                // and then got the sensor's own conversion back
                Assert.Contains("GT:3 ZR:2400.0 GF:0.25 GO:0.0", standIn.Ask("G"));
            }
        }

        [Fact]
        public void ZeroReadDialogOpensForALoggerWithFewerSensorsThanTheLastOne()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                tw.AddWorkspace("WS");
                DataLoggerConfig cfg = tw.AddLogger(tw.AddProject("proj_1", "P1"), "L1");
                // the tab of the fourth channel was selected in the last dialog, on another logger
                typeof(Caltetix.View.Dialog.ZeroReadDialog).GetField("_currentSensorIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 3);
                using (Caltetix.View.Dialog.ZeroReadDialog dialog = new Caltetix.View.Dialog.ZeroReadDialog(DataLoggerFactory.createDataLogger(cfg)))
                    Assert.NotNull(dialog);
            }
        }

        // a logger whose second channel is enabled too
        static DataLoggerConfig LoggerWithTwoChannels(TestWorkspace tw)
        {
            tw.AddWorkspace("WS");
            DataLoggerConfig cfg = tw.AddLogger(tw.AddProject("proj_1", "P1"), "L1");
            // A second sensor, enabled, is added and saved, so the dialog has a second tab.
            SensorConfig sensor = new SensorConfig("G0000000002");
            sensor.Name = "Channel2";
            sensor.IsSensorEnabled = true;
            cfg.AddSensor(sensor, false);
            sensor.save();
            return cfg;
        }

        [Fact]
        public void ZeroReadDialogStaysOpenWhenOnlyItsFirstTabIsDisabled()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                DataLoggerConfig cfg = LoggerWithTwoChannels(tw);
                // Only the first channel is disabled, while _currentSensorIndex still points at
                // it.
                cfg.SensorList[0].IsSensorEnabled = false;
                cfg.SensorList[0].save();
                Type dialogType = typeof(Caltetix.View.Dialog.ZeroReadDialog);
                dialogType.GetField("_currentSensorIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                List<string> shown = new List<string>();
                // This WinForms timer ticks on the test thread only while a message loop runs,
                // such as a modal box shown during Load. Each tick closes every form that is not
                // the dialog and records its title.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    // OpenForms is copied into a list first, because closing a form changes that
                    // collection while it is being enumerated.
                    foreach (System.Windows.Forms.Form f in new List<System.Windows.Forms.Form>(System.Linq.Enumerable.Cast<System.Windows.Forms.Form>(System.Windows.Forms.Application.OpenForms)))
                        if (!(f is Caltetix.View.Dialog.ZeroReadDialog))
                        {
                            shown.Add(f.Text);
                            f.Close();
                        }
                };
                using (Caltetix.View.Dialog.ZeroReadDialog dialog = new Caltetix.View.Dialog.ZeroReadDialog(DataLoggerFactory.createDataLogger(cfg)))
                {
                    timer.Start();
                    dialogType.GetMethod("ZeroReadDialog_Load", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { dialog, EventArgs.Empty });
                    // The timer is disposed before the assert. An empty shown list means that Load
                    // opened no other form.
                    timer.Dispose();
                    Assert.Empty(shown);
                }
            }
        }

        [Fact]
        public void ZeroReadDialogChangesTabAfterAReadingInAnEarlierDialog()
        {
            using (TestWorkspace tw = new TestWorkspace())
            {
                DataLoggerConfig cfg = LoggerWithTwoChannels(tw);
                // the last dialog took its zero reading on the first tab
                Type dialogType = typeof(Caltetix.View.Dialog.ZeroReadDialog);
                dialogType.GetField("_currentSensorIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                // _doneZeroRead set to true, together with index 0, reproduces a reading already
                // taken on the first tab.
                dialogType.GetField("_doneZeroRead", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
                using (Caltetix.View.Dialog.ZeroReadDialog dialog = new Caltetix.View.Dialog.ZeroReadDialog(DataLoggerFactory.createDataLogger(cfg)))
                {
                    System.Windows.Forms.TabControl tabs = (System.Windows.Forms.TabControl)dialogType.GetField("tabControl1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    // as a click on the second tab
                    tabs.SelectedIndex = 1;
                    // The handler is invoked by name with the tab control as sender. Afterwards
                    // the newly selected second tab must hold exactly one control.
                    dialogType.GetMethod("tabControl1_SelectedIndexChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { tabs, EventArgs.Empty });
                    Assert.Equal(1, tabs.SelectedTab.Controls.Count);
                }
            }
        }

        [Fact]
        public void SetTimeSetsTheLoggerClock()
        {
            using (TestWorkspace tw = new TestWorkspace())
            using (StandInLogger standIn = StandInLogger.Start("LC2", "ID1"))
            {
                // The StandInLogger's clock is set through Ask before connecting, so the later
                // check depends on setTime.
                standIn.Ask("CS01/01/20/00:00:00");
                DataLogger logger = Connect(tw, standIn, DataLoggerModel.DataLoggerModels.LC2);
                Assert.NotNull(logger.setTime());
                logger.disconnect();

                // The second line of the "C" reply is parsed as MM/dd/yy HH:mm:ss and must be
                // within one minute of the local time.
                DateTime clock = DateTime.ParseExact(standIn.Ask("C").Split(new[] { "\r\n" }, StringSplitOptions.None)[1], "MM/dd/yy HH:mm:ss", CultureInfo.InvariantCulture);
                Assert.True(Math.Abs((DateTime.Now - clock).TotalMinutes) < 1);
            }
        }

        [Fact]
        public void ResetMemoryClearsTheLoggerMemory()
        {
            using (TestWorkspace tw = new TestWorkspace())
            using (StandInLogger standIn = StandInLogger.Start("LC2", "ID1", arrays: 5))
            {
                DataLogger logger = Connect(tw, standIn, DataLoggerModel.DataLoggerModels.LC2);
                // The logger starts with 5 arrays, so "MS:0" in the reply to "P" shows the reset
                // cleared them.
                Assert.True(logger.resetMemory());
                logger.disconnect();

                Assert.Contains("MS:0 OP:1 UP:1", standIn.Ask("P"));
            }
        }

        [Fact]
        public void UploadSettingsReachTheLogger()
        {
            using (TestWorkspace tw = new TestWorkspace())
            using (StandInLogger standIn = StandInLogger.Start("LC2x4", "OLDID"))
            {
                DataLogger logger = Connect(tw, standIn, DataLoggerModel.DataLoggerModels.LC2x4);
                DataLoggerConfig cfg = logger.getConfiguration();
                // These changes are made only on the in-memory config after connecting.
                // uploadSettings is what has to send them.
                cfg.IntervalLength = 45;
                cfg.DateFormatType = DateFormat.Type.DATE_FORMAT_MMDD;
                cfg.TimeFormatType = TimeFormat.Type.HOUR_DOT_MINUTE;
                // a new rate reopens the port; the logger's replies still reach the program
                cfg.ConnDirectBaudRate = 115200;
                logger.uploadSettings();
                // The device's Id changes from OLDID to the config's Id.
                Assert.Equal(cfg.Id, logger.getId());
                logger.disconnect();

                // Each setting is checked through its own query: interval 45 gives "45 seconds",
                // DATE_FORMAT_MMDD gives "YYYY,MM,DD", and HOUR_DOT_MINUTE gives "HH,MM,SS".
                Assert.Contains("Scan interval: 45 seconds.", standIn.Ask("S"));
                Assert.Contains("Datalogger ID:" + cfg.Id, standIn.Ask("ID"));
                Assert.Contains("CH:1 GT:3 linear\r\nZR:2400.0 GF:0.25 GO:0.0", standIn.Ask("G"));
                Assert.Contains("Date format is YYYY,MM,DD.", standIn.Ask("DF"));
                Assert.Contains("Time format is HH,MM,SS.", standIn.Ask("TF"));
            }
        }

        [Fact]
        public void UploadComparesAndSetsTheLoggersReadingsTotal()
        {
            using (TestWorkspace tw = new TestWorkspace())
            using (StandInLogger standIn = StandInLogger.Start("LC2", "ID1"))
            {
                // as MainForm.UploadSettings on an LC2 set to 8000 readings whose memory holds 16000
                DataLogger logger = Connect(tw, standIn, DataLoggerModel.DataLoggerModels.LC2);
                // The logger first reports a 16000-reading total.
                Assert.Equal(TotalReadings.Type.RT_16000, TotalReadings.fromString(logger.getReadingsTotal()));
                Assert.True(logger.resetMemory());
                ((DataLoggerSingleChannel)logger).SetTotalReadings();
                logger.disconnect();

                Assert.Contains("8000 readings maximum", standIn.Ask("RT"));
            }
        }
    }
}
