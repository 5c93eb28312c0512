using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelveLio.Connections;
using BelveLio.Settings.Probe;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Models;
using Xunit;

namespace LogViewMobile.Tests
{
	// Connect to a probe: RemoteModuleConnection against the probe stand-in (stubs/start-logger.sh probe)
	// on a port of its own under /tmp, with a probe library and a hole as the probe tool's dialogs save them.
	public class ProbeConnectionTests : IDisposable
	{
		readonly string _root = Path.Combine(Path.GetTempPath(), "lvprb" + Guid.NewGuid().ToString("N"));
		readonly string _port;
		readonly ProbeLibConfig _lib;
		readonly ProbeConfig _probe;
		readonly HoleConfig _hole;

		public ProbeConnectionTests()
		{
			_port = _root + "-tty";
			ProbeLibConfig made = new ProbeLibConfig("", "Probes", "", _root + "\\lib", true);
			made.saveAsNewConfiguration(made.FullPath);
			_lib = ProbeLibConfig.createFromConfiguration(made.FullPath);
			// as ProbePropertiesDialog.SaveSensor adds a probe to the library
			_probe = new ProbeConfig(ProbeConfig.GenerateNewId());
			_probe.Name = "P1";
			_probe.Type = ProbeType.DIGITAL;
			_probe.SerialNumber = "4711";
			_probe.ModelNum = "6100D-M";
			_probe.ZeroReadingA = 12.5;
			_probe.GageFactorA = 0.25;
			_probe.GageFactorB = 1;
			_probe.GageOffsetB = -1.5;
			_lib.AddProbe(_probe);
			_probe.save();
			_lib.save();
			// a metric hole already associated with the probe
			_hole = new HoleConfig("HL1");
			_hole.Name = "Hole 1";
			_hole.InputUnits = UnitType.UnitTypes.METERS;
			_hole.ProbeID = _probe.Id;
			_hole.saveAsNewConfiguration(_root + "\\hole");
		}

		public void Dispose()
		{
			Script("--port " + _port + " --stop");
			if (Directory.Exists(_root))
				Directory.Delete(_root, true);
		}

		void Script(string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo("bash", "-c \"'" + Path.Combine(StandInLogger.RepoRoot, "stubs", "start-logger.sh") + "' " + arguments + " >'" + _port + ".out' 2>&1\"");
			info.UseShellExecute = false;
			using (Process process = Process.Start(info))
			{
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, File.ReadAllText(_port + ".out"));
			}
			File.Delete(_port + ".out");
		}

		// the probe stand-in with gage values "zero/factor/offset" on channels A and B
		void StartProbe(string a, string b)
		{
			Script("--port " + _port + " --detach probe --serial 4711 --model 6100D-M --probe-version 2.10 --reel-version 1.5 --a " + a + " --b " + b);
		}

		// the probe tool connecting; a dialog it shows is answered with the given result
		RemoteModuleConnection Connect(List<string> dialogsSeen, DialogResult answer)
		{
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				{
					dialogsSeen.Add(f.GetType().Name);
					f.DialogResult = answer;
				}
			};
			timer.Start();
			RemoteModuleConnection connection = new RemoteModuleConnection(_lib.FullPath, _hole, _port);
			try { connection.StartProbeConnection(); }
			finally { timer.Dispose(); }
			return connection;
		}

		[Fact]
		public void ProbeInLibraryWithMatchingSettingsConnects()
		{
			StartProbe("12.5/0.25/0", "0/1/-1.5");
			List<string> dialogs = new List<string>();
			RemoteModuleConnection connection = Connect(dialogs, DialogResult.Cancel);
			try
			{
				Assert.Empty(dialogs);
				Assert.True(connection.IsConnected);
				Assert.Equal(_probe.Id, connection.CurrentProbe.Id);
				Assert.Equal("6100D-M", connection.ModelNumber);
				Assert.Equal("Ver 2.10", connection.FirmwareVersion);
				Assert.Equal(10, connection.ProbeVersion.MinorRevision);
				Assert.Equal(1, connection.ReelVersion.MajorRevision);
				Assert.Equal(5, connection.ReelVersion.MinorRevision);
			}
			finally { connection.Close(); }
		}

		// "Upload settings to probe" (Yes) sends the library's gage values, so the next connection matches
		[Fact]
		public void SettingsMismatchUploadsTheLibrarySettingsToTheProbe()
		{
			StartProbe("0/1/0", "0/1/0");
			List<string> dialogs = new List<string>();
			RemoteModuleConnection connection = Connect(dialogs, DialogResult.Yes);
			connection.Close();
			Assert.Equal(new[] { typeof(ProbeSettingsMismatch).Name }, dialogs.Distinct());

			dialogs.Clear();
			connection = Connect(dialogs, DialogResult.Cancel);
			try
			{
				Assert.Empty(dialogs);
				Assert.True(connection.IsConnected);
			}
			finally { connection.Close(); }
		}
	}
}
