/*
 * Runs DataLogger connect, disconnect, logging, single reads, monitoring and raw messages over a
 * serial port to a StandInLogger that each test starts, for several logger models. MakeLogger
 * builds and fills a logger config. Select saves StandInLogger's port into that config and makes
 * it Navigator's current logger, and Navigator.CurrentDataLogger is the object each test drives.
 * Received gathers listener messages under a lock, and WaitFor polls them under the same lock.
 * Most tests disconnect before checking the result, either from the DataLogger's own methods or by
 * asking StandInLogger directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Caltetix.Comm;
using Caltetix.Controller;
using Caltetix.Model;
using Caltetix.Model.Array;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
	// Connect/disconnect, logging, monitoring, terminal window: the DataLogger calls
	// MainForm's worker threads and the Monitor/TerminalWindow make, against the stand-in.
	public class LoggerJobTests
	{
		// a logger of the model as the settings dialogs save it: SensorPropertiesDialog pads the
		// channels up to the model's count
		static DataLoggerConfig MakeLogger(TestWorkspace tw, string model)
		{
			// MakeLogger gives each call a new workspace "WS" with project P1 and logger L1, so
			// every test starts from an empty tree.
			tw.AddWorkspace("WS");
			DataLoggerConfig cfg = tw.AddLogger(tw.AddProject("proj_1", "P1"), "L1");
			cfg.Model = DataLoggerModel.fromString(model);
			cfg.ConnType = ConnectionType.SERIAL_PORT_CONNECTION;
			// The loop starts at index 1 because the new config already holds a channel at index
			// 0. For a model with 4 channels it adds sensors 1, 2 and 3, named "Channel2" to
			// "Channel4".
			for (int i = 1; i < DataLoggerConfig.GetMaxChannelCount(cfg.Model); i++)
			{
				// The sensor Id is the logger Id, then "S", then the index, so it is unique within
				// the logger.
				SensorConfig sensor = new SensorConfig(cfg.Id + "S" + i);
				sensor.Name = "Channel" + (i + 1);
				sensor.SensorIndex = i;
				cfg.addSensor(sensor);
			}
			return cfg;
		}

		// the Connection tab's port, then selecting the logger's node
		static DataLogger Select(DataLoggerConfig cfg, StandInLogger standIn)
		{
			// The port is saved into the config before the config is handed to Navigator, which
			// builds the DataLogger from it.
			cfg.ConnDirectPort = standIn.Port;
			cfg.save();
			Navigator.setCurrentDataLogger(cfg);
			return Navigator.CurrentDataLogger;
		}

		// what a registered listener (MonitorListener, TerminalListener) is handed
		class Received : IConnectionListener
		{
			public readonly List<string> Messages = new List<string>();
			public void onConnectionOpen(string connectionId) { }
			public void onConnectionClosed(string connectionId) { }
			/// <summary>
			/// The lock guards Messages against WaitFor and the asserts, which read the same list.
			/// </summary>
			public void onMessageReceived(string message) { lock (Messages) Messages.Add(message); }

			/// <summary>
			/// WaitFor tries up to 100 times with 100 ms between tries, about 10 seconds in all. It
			/// returns the first matching message, or null on timeout, and callers assert NotNull.
			/// </summary>
			public string WaitFor(Func<string, bool> match)
			{
				for (int i = 0; i < 100; i++)
				{
					lock (Messages)
					{
						string found = Messages.FirstOrDefault(match);
						if (found != null)
							return found;
					}
					Thread.Sleep(100);
				}
				return null;
			}
		}

		// MainForm.ConnectToLogger, then DisconnectFromLogger
		[Theory]
		[InlineData("LC1")]
		[InlineData("LC2")]
		[InlineData("LC2x4")]
		[InlineData("LC2x16")]
		[InlineData("LC3")]
		public void ConnectChecksModelIdAndBatteryThenDisconnects(string model)
		{
			using (TestWorkspace tw = new TestWorkspace())
			{
				DataLoggerConfig cfg = MakeLogger(tw, model);
				using (StandInLogger standIn = StandInLogger.Start(model, cfg.Id, arrays: 2))
				{
					DataLogger logger = Select(cfg, standIn);
					// connect must succeed before the model, Id, battery and logging checks, which
					// all query the connected logger.
					Assert.True(logger.connect());
					Assert.True(logger.isModelMatchingConfiguration());
					Assert.True(logger.isIdMatchingConfiguration());
					Assert.False(logger.isBatteryVoltageLow());
					Assert.False(logger.IsLoggingEnabled());

					Assert.True(logger.disconnect());
					Assert.False(logger.isConnected());
					// The disconnect is checked twice: once by isConnected and once in
					// StandInLogger's Log.
					Assert.Contains("<< E", standIn.Log);
				}
			}
		}

		// a logger that gives no status reply fails the model check
		[Theory]
		[InlineData("LC2x4")]
		[InlineData("LC2x16")]
		public void ModelCheckWithoutAStatusReplyFails(string model)
		{
			using (TestWorkspace tw = new TestWorkspace())
			{
				// No StandInLogger is started and no connect is made, so the model check gets no
				// reply and must return false.
				Navigator.setCurrentDataLogger(MakeLogger(tw, model));
				Assert.False(Navigator.CurrentDataLogger.isModelMatchingConfiguration());
			}
		}

		// another ID on the device: "Find match" looks it up in the workspace
		[Fact]
		public void IdMismatchFindsTheWorkspacesLoggerWithTheDevicesId()
		{
			using (TestWorkspace tw = new TestWorkspace())
			{
				DataLoggerConfig cfg = MakeLogger(tw, "LC2");
				// A second logger with Id LCOTHER joins the same project. StandInLogger reports
				// that Id, so the Id check fails while findDataLogger(getId()) resolves to L2.
				DataLoggerConfig other = new DataLoggerConfig("LCOTHER", tw.Manager.CurrentWorkspace.getProjects()[0].FullPath + "LCOTHER");
				other.Name = "L2";
				tw.Manager.CurrentWorkspace.getProjects()[0].addDataLogger(other);
				using (StandInLogger standIn = StandInLogger.Start("LC2", "LCOTHER"))
				{
					DataLogger logger = Select(cfg, standIn);
					Assert.True(logger.connect());
					Assert.True(logger.isModelMatchingConfiguration());
					Assert.False(logger.isIdMatchingConfiguration());
					Assert.Equal("L2", tw.Manager.CurrentWorkspace.findDataLogger(logger.getId()).Name);
					logger.disconnect();
				}
			}
		}

		// MainForm.StartLogging / StopLogging
		[Fact]
		public void StartLoggingStoresReadingsUntilStopped()
		{
			using (TestWorkspace tw = new TestWorkspace())
			{
				DataLoggerConfig cfg = MakeLogger(tw, "LC2");
				using (StandInLogger standIn = StandInLogger.Start("LC2", cfg.Id, arrays: 2, scan: 1))
				{
					DataLogger logger = Select(cfg, standIn);
					Assert.True(logger.connect());
					Assert.True(logger.DoStartLogging());
					Assert.True(logger.IsLoggingEnabled());
					// Logging runs for 2.5 seconds, and at least 4 stored arrays are required
					// afterwards.
					Thread.Sleep(2500);
					Assert.True(logger.DoStopLogging());
					Assert.False(logger.IsLoggingEnabled());
					logger.disconnect();

					// The number after "MS:" in the reply to "P" is read as the count of stored
					// arrays.
					int stored = int.Parse(Regex.Match(standIn.Ask("P"), @"MS:(\d+)").Groups[1].Value);
					Assert.True(stored >= 4, stored + " arrays stored");
					// After a further 1.5 seconds the count must be unchanged, which shows storage
					// stopped. The trailing space keeps "MS:4" from matching "MS:40".
					Thread.Sleep(1500);
					Assert.Contains("MS:" + stored + " ", standIn.Ask("P"));
				}
			}
		}

		// MainForm.StartMonitoring registers the "monitoring" listener, which hands each line to
		// convertMessageToDataArrayForStorage and Monitor.UpdateValues; StopMonitoring
		[Theory]
		[InlineData("LC2", 1)]
		[InlineData("LC2x4", 4)]
		[InlineData("LC2x16", 16)]
		[InlineData("LC3", 2)]
		public void MonitoringHandsEachReadingToTheListener(string model, int channels)
		{
			using (TestWorkspace tw = new TestWorkspace())
			{
				DataLoggerConfig cfg = MakeLogger(tw, model);
				using (StandInLogger standIn = StandInLogger.Start(model, cfg.Id, scan: 1))
				{
					DataLogger logger = Select(cfg, standIn);
					Assert.True(logger.connect());
					Assert.True(logger.DoStartLogging());
					// A single read must return a line that starts with the logger's Id and a
					// comma, the same shape that monitoring lines have.
					Assert.StartsWith(cfg.Id + ",", logger.DoSingleRead());
					Assert.True(logger.DoStartMonitoring());
					Received listener = new Received();
					// The listener is registered under "monitoring" only after DoStartMonitoring
					// has succeeded.
					Assert.True(logger.addListener("monitoring", listener));
					string line = listener.WaitFor(m => m.StartsWith(cfg.Id + ","));
					logger.RemoveListener("monitoring");
					Assert.True(logger.DoStopMonitoring());
					logger.DoStopLogging();
					logger.disconnect();

					// ID,YYYY,DDD,HHMM,SS,battery,logger temp,readings,temperatures,array number
					Assert.NotNull(line);
					string[] f = line.Split(',');
					// convertMessageToDataArrayForStorage parses the same line again, and each of
					// its fields is checked against the raw field split from that line.
					DataArray da = logger.convertMessageToDataArrayForStorage(line);
					int reading = DataArray.getArrayIndexForSensorReading();
					// Date joins the year field with the day field padded to three digits, so day
					// "5" becomes "005".
					Assert.Equal(f[1] + f[2].PadLeft(3, '0'), da.Date);
					// HHMM is padded to four digits and split in two, so "905" becomes "09:05",
					// followed by the seconds padded to two digits.
					string hhmm = f[3].PadLeft(4, '0');
					Assert.Equal(hhmm.Substring(0, 2) + ":" + hhmm.Substring(2) + ":" + f[4].PadLeft(2, '0'), da.Time);
					Assert.Equal(double.Parse(f[5], CultureInfo.InvariantCulture), double.Parse(da.getValueAt(DataArray.getArrayIndexForBatteryVoltage()), CultureInfo.InvariantCulture));
					Assert.Equal(double.Parse(f[6], CultureInfo.InvariantCulture), double.Parse(da.getValueAt(DataArray.getArrayIndexForLoggerTemperature()), CultureInfo.InvariantCulture));
					for (int ch = 0; ch < channels; ch++)
					{
						// Readings sit at reading + ch and are compared to 3 decimals.
						// Temperatures follow all the readings at reading + channels + ch and are
						// compared to 1 decimal. For LC2x4 the readings are f[7..10] and the
						// temperatures f[11..14].
						Assert.Equal(double.Parse(f[7 + ch], CultureInfo.InvariantCulture), double.Parse(da.getValueAt(reading + ch), CultureInfo.InvariantCulture), 3);
						Assert.Equal(double.Parse(f[7 + channels + ch], CultureInfo.InvariantCulture), double.Parse(da.getValueAt(reading + channels + ch), CultureInfo.InvariantCulture), 1);
					}
				}
			}
		}

		// TerminalWindow: the "terminal" listener and sendMessage of the typed text
		[Fact]
		public void TerminalCommandGetsTheWholeReply()
		{
			using (TestWorkspace tw = new TestWorkspace())
			{
				DataLoggerConfig cfg = MakeLogger(tw, "LC2");
				using (StandInLogger standIn = StandInLogger.Start("LC2", cfg.Id, arrays: 3))
				{
					DataLogger logger = Select(cfg, standIn);
					Assert.True(logger.connect());
					Received listener = new Received();
					logger.addListener("terminal", listener);
					// "S" is sent raw through sendMessage, and its reply runs over several lines.
					// WaitFor waits for the line that starts with "Monitor mode" before the other
					// lines are checked.
					Assert.True(logger.sendMessage("S"));
					Assert.NotNull(listener.WaitFor(m => m.StartsWith("Monitor mode")));
					logger.RemoveListener("terminal");
					logger.disconnect();

					// "MS:3" matches the 3 arrays that StandInLogger was started with.
					Assert.Contains(listener.Messages, m => m.StartsWith("MS:3 OP:4 "));
					Assert.Contains("Scan interval: 60 seconds.", listener.Messages);
				}
			}
		}
	}
}
