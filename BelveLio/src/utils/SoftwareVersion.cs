/*
 * Parses a device software version string whose first space-separated token is "major.minor[.io]"
 * into two revision numbers and an IOType. ToString formats the result back as
 * "V{major}.{minor}.{io}".
 */
using System;

namespace BelveLio.utils
{
    public class SoftwareVersion
    {
        public enum IOType
        {
            USB = 0,
            RS232 = 1,
            RADIO = 2
        }
        /// <summary>
        /// -99 marks a revision the string did not supply or that could not be parsed.
        /// </summary>
        private int _majorRevision = -99;
        private int _minorRevision = -99;

        private IOType _ioType;

        public SoftwareVersion(string version)
        {
            if (String.IsNullOrEmpty(version)) return;

            string[] broken = version.Split(' '); //this is a version string: "1.0 1"
            string[] versionParts = broken[0].Split('.');

            // RS232 is the default when a version is given but has no third part. A null or empty
            // string returns before this line, leaving IoType at USB.
            _ioType = parseIOType("1");

            for (int i = 0; i < versionParts.Length; i++)
            {
                try
                {
                    switch (i)
                    {
                        case (0):
                            _majorRevision = int.Parse(versionParts[i]);
                            break;
                        case (1):
                            _minorRevision = int.Parse(versionParts[i]);
                            break;
                        case (2): // IOtype is only in the 3rd spot in MM-471/SELSAVIO-430.  RS232/FI-15xx IOtype is at the 5th element and hardcoded to 1.
                            _ioType = parseIOType(versionParts[i]);
                            break;
                    }
                }
                catch (FormatException)
                {
                    // A non-numeric part stops parsing but keeps what was already read: "2.x.0"
                    // gives major 2, minor -99 and IoType RS232.
                    return;
                }
            }
        }

        public int MajorRevision
        {
            get { return _majorRevision; }
        }

        public int MinorRevision
        {
            get { return _minorRevision; }
        }

        public IOType IoType
        {
            get { return _ioType; }
        }

        /// <summary>
        /// Only the first character is used, so "05" maps to USB. The cast is unchecked, so "7"
        /// yields an IOType value outside the named ones, and an empty part throws from Substring
        /// rather than FormatException.
        /// </summary>
        public IOType parseIOType(string type)
        {
            int t = int.Parse(type.Substring(0, 1));
            return (IOType)t;
        }

        public override string ToString()
        {
            return string.Format("V{0}.{1}.{2}", _majorRevision, _minorRevision, (int)_ioType);
        }
    }
}
