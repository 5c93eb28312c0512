// Stand-in for a datalogger (models LC1, LC2, LC2x4, LC2x16, LC3) at the far end of the
// serial cable: it owns one end of a pseudo-terminal pair made by socat, and the program opens
// the other end as its serial port. Run with mono; see stubs/start-logger.sh.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace DataloggerStandIn
{
    public static class Program
    {
        const string USAGE =
            "usage: mono DataloggerStandIn.exe DEVICE [--model LC1|LC2|LC2x4|LC2x16|LC3] [--id ID]\n" +
            "       [--arrays N] [--scan SECONDS] [--no-echo] [--quiet]\n" +
            "DEVICE is the stand-in's end of the pty pair (a raw pty, e.g. made by socat).";

        public static int Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            string device = null, model = "LC2", id = null;
            int arrays = 0, scan = 60;
            bool echo = true, quiet = false;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--model": model = args[++i]; break;
                        case "--id": id = args[++i]; break;
                        case "--arrays": arrays = int.Parse(args[++i]); break;
                        case "--scan": scan = int.Parse(args[++i]); break;
                        case "--no-echo": echo = false; break;
                        case "--quiet": quiet = true; break;
                        default:
                            if (args[i].StartsWith("-") || device != null)
                                throw new ArgumentException(args[i]);
                            device = args[i];
                            break;
                    }
                }
                if (device == null)
                    throw new ArgumentException("no device");
            }
            catch (Exception)
            {
                Console.Error.WriteLine(USAGE);
                return 2;
            }

            Datalogger logger;
            try
            {
                logger = new Datalogger(Datalogger.ParseModel(model), id, scan);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }

            // Two streams on the same device, so that reading (this thread) and writing (scan
            // thread and replies) never share one stream's buffer state.
            FileStream input = new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            FileStream output = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            Link link = new Link(output, quiet);
            logger.Start(link, echo, arrays);
            Console.WriteLine("{0} stand-in, ID {1}, on {2}", logger.ModelName, logger.Id, device);

            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[256];
            while (true)
            {
                int n;
                try
                {
                    n = input.Read(buffer, 0, buffer.Length);
                }
                catch (IOException)
                {
                    n = 0;
                }
                if (n <= 0)
                {
                    // The pty went away (socat stopped).
                    Console.WriteLine("device closed");
                    return 0;
                }
                link.Touch();
                for (int i = 0; i < n; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '\r')
                    {
                        string command = line.ToString();
                        line.Length = 0;
                        logger.Handle(command);
                        link.InputPending = false;
                    }
                    else if (c != '\n' && c != '\0')
                    {
                        line.Append(c);
                        link.InputPending = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The serial line as the logger sees it: whole writes, one at a time, and the time of the
    /// last traffic (monitor output waits for a quiet line).
    /// </summary>
    public class Link
    {
        readonly Stream _out;
        readonly bool _quiet;
        readonly object _lock = new object();
        long _lastTraffic = DateTime.UtcNow.Ticks;

        public volatile bool InputPending;

        public Link(Stream output, bool quiet)
        {
            _out = output;
            _quiet = quiet;
        }

        public object Lock { get { return _lock; } }

        public void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            lock (_lock)
            {
                _out.Write(bytes, 0, bytes.Length);
                _out.Flush();
                Touch();
            }
            if (!_quiet)
                Console.WriteLine(">> " + text.Replace("\r", "\\r").Replace("\n", "\\n"));
        }

        public void Log(string text)
        {
            if (!_quiet)
                Console.WriteLine(text);
        }

        public void Touch()
        {
            Interlocked.Exchange(ref _lastTraffic, DateTime.UtcNow.Ticks);
        }

        public double QuietSeconds
        {
            get { return (DateTime.UtcNow.Ticks - Interlocked.Read(ref _lastTraffic)) / 1e7; }
        }
    }
}
