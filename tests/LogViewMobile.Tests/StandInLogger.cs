using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace LogViewMobile.Tests
{
	// The datalogger stand-in (stubs/start-logger.sh --detach) on a port of its own under /tmp,
	// stopped on Dispose. The test process must run with the pty shim loaded (LD_PRELOAD, see README).
	//   using (StandInLogger logger = StandInLogger.Start("LC2", "ID1", arrays: 3)) { config.ConnDirectPort = logger.Port; ... }
	internal sealed class StandInLogger : IDisposable
	{
		static int _count;

		public readonly string Port;
		public readonly string Model;
		public readonly string Id;

		StandInLogger(string port, string model, string id)
		{
			Port = port;
			Model = model;
			Id = id;
		}

		public static string RepoRoot
		{
			get
			{
				string repo = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(repo, "stubs", "DataloggerStandIn")))
					repo = Path.GetDirectoryName(repo);
				return repo;
			}
		}

		// model: LC1, LC2, LC2x4, LC2x16, LC3; arrays: readings already stored; scan: seconds between readings while logging
		public static StandInLogger Start(string model, string id, int arrays = 0, int scan = 60)
		{
			string port = "/tmp/lvm-test-tty" + Process.GetCurrentProcess().Id + "-" + Interlocked.Increment(ref _count);
			StandInLogger logger = new StandInLogger(port, model, id);
			logger.Script("--port " + port + " --stop");
			logger.Script("--port " + port + " --detach " + model + " --id " + id + " --arrays " + arrays + " --scan " + scan);
			return logger;
		}

		// what the stand-in received ("<< ") and sent (">> ") so far
		public string Log
		{
			get
			{
				string path = "/tmp/logger-standin-" + Path.GetFileName(Port) + ".log";
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (StreamReader reader = new StreamReader(stream))
					return reader.ReadToEnd();
			}
		}

		// the stand-in's answer to one command, asked on the line while the program is not connected
		public string Ask(string command)
		{
			using (SerialPort port = new SerialPort(Port, 9600))
			{
				port.Open();
				port.Write("\r");
				Thread.Sleep(300);
				port.ReadExisting();
				port.Write(command + "\r");
				Thread.Sleep(800);
				return port.ReadExisting();
			}
		}

		// the detached stand-in and socat keep the script's output open, so it goes to a file
		void Script(string arguments)
		{
			string output = Port + ".out";
			ProcessStartInfo info = new ProcessStartInfo("bash", "-c \"'" + Path.Combine(RepoRoot, "stubs", "start-logger.sh") + "' " + arguments + " >'" + output + "' 2>&1\"");
			info.UseShellExecute = false;
			using (Process process = Process.Start(info))
			{
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new InvalidOperationException("start-logger.sh " + arguments + ": " + File.ReadAllText(output));
			}
			File.Delete(output);
		}

		public void Dispose()
		{
			Script("--port " + Port + " --stop");
		}
	}
}
