// Stand-in for a digital inclinometer probe and its reel at the far end of the serial cable, as
// BelveLio's RemoteModuleConnection and TerminalWindow talk to it: the probe's own state (model
// and serial number, probe and reel firmware versions, gage type, zero reading, gage factor and
// offset of channels A and B) and the commands % (handshake), G (gage settings), # (model and
// serial), 4 (probe version), V (reel version) and G<type>A|B/L/<zero>/<factor>/<offset> (set one
// channel). It owns one end of a pseudo-terminal pair made by socat; the program opens the other
// end as its serial port. Run with mono; see stubs/start-logger.sh.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace ProbeStandIn
{
    public class Channel
    {
        public int Type = 70;
        public double Zero = 0, Factor = 1, Offset = 0;

        // "zero/factor/offset" as in the G command
        public bool Set(string text)
        {
            string[] p = text.Split('/');
            double z, f, o;
            if (p.Length != 3 || !Num(p[0], out z) || !Num(p[1], out f) || !Num(p[2], out o))
                return false;
            Zero = z;
            Factor = f;
            Offset = o;
            return true;
        }

        static bool Num(string s, out double v)
        {
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        }

        // one channel's block of the G reply, values in fixed-width columns
        public string Line(char name)
        {
            return string.Format(CultureInfo.InvariantCulture, "GT:{0}{1} ZR:{2,10} GF:{3,10} GO:{4,10}",
                Type, name, Zero.ToString("0.0###", CultureInfo.InvariantCulture),
                Factor.ToString("0.0###", CultureInfo.InvariantCulture), Offset.ToString("0.0###", CultureInfo.InvariantCulture));
        }
    }

    public static class Program
    {
        const string USAGE =
            "usage: mono ProbeStandIn.exe DEVICE [--model MODEL] [--serial SERIAL] [--probe-version X.Y]\n" +
            "       [--reel-version X.Y] [--a ZERO/FACTOR/OFFSET] [--b ZERO/FACTOR/OFFSET]\n" +
            "DEVICE is the stand-in's end of the pty pair (a raw pty, e.g. made by socat).\n" +
            "MODEL 6100D-M (default) or 6100D-E is a digital probe in metric or English units.";

        static string _model = "6100D-M", _serial = "12345", _probeVersion = "2.10", _reelVersion = "1.5";
        static readonly Channel _a = new Channel(), _b = new Channel();
        static Stream _out;

        public static int Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            string device = null;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--model": _model = args[++i]; break;
                        case "--serial": _serial = args[++i]; break;
                        case "--probe-version": _probeVersion = args[++i]; break;
                        case "--reel-version": _reelVersion = args[++i]; break;
                        case "--a": if (!_a.Set(args[++i])) throw new ArgumentException(args[i]); break;
                        case "--b": if (!_b.Set(args[++i])) throw new ArgumentException(args[i]); break;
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

            FileStream input = new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            _out = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            Console.WriteLine("probe stand-in, serial {0}, model {1}, on {2}", _serial, _model, device);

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
                for (int i = 0; i < n; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '\r')
                    {
                        Handle(line.ToString().Trim());
                        line.Length = 0;
                    }
                    else if (c != '\n' && c != '\0')
                        line.Append(c);
                }
            }
        }

        /// <summary>
        /// One command (without its CR); the reply is one CRLF line, no echo. An empty line gets
        /// no reply, anything unknown a "?".
        /// </summary>
        static void Handle(string cmd)
        {
            Console.WriteLine("<< " + cmd);
            if (cmd.Length == 0)
                return;
            string reply;
            if (cmd == "%")
                reply = "Entered parse routine";
            else if (cmd == "G")
                reply = _a.Line('A') + " " + _b.Line('B');
            else if (cmd == "#")
                reply = _model + "," + _serial;
            else if (cmd == "4")
                reply = "Ver " + _probeVersion;
            else if (cmd == "V")
                reply = "Ver " + _reelVersion;
            else
                reply = SetChannel(cmd) ?? "?";
            byte[] bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
            _out.Write(bytes, 0, bytes.Length);
            _out.Flush();
            Console.WriteLine(">> " + reply);
        }

        // G<type>A|B/L/<zero>/<factor>/<offset>: a linear gage on channel A or B; the reply is
        // that channel's new block
        static string SetChannel(string cmd)
        {
            int slash = cmd.IndexOf("/L/");
            int type;
            if (!cmd.StartsWith("G") || slash < 3 || !int.TryParse(cmd.Substring(1, slash - 2), out type))
                return null;
            char name = cmd[slash - 1];
            Channel ch = name == 'A' ? _a : name == 'B' ? _b : null;
            if (ch == null || !ch.Set(cmd.Substring(slash + 3)))
                return null;
            ch.Type = type;
            return ch.Line(name);
        }
    }
}
