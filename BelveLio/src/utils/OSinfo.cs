/*
 * Classifies the running Windows platform once, in the constructor, into an OStype that MyOStype
 * exposes. Any platform other than WinCE is Unknown. On WinCE, the platform-type string from
 * SystemParametersInfo decides whether version numbers are examined at all. Only "PocketPC"
 * devices are mapped by major, minor and build number; any other string, including the empty one
 * returned on failure, gives WinCE.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BelveLio.utils
{
    public class OSinfo
    {
        public enum OStype
        {
            WinCE, WinMob2003, WinMob2003SE, WinMob5_0, WinMob6_0, WinMob6_1, WinMob6_1_4, WinMob6_5, WinMob6_5_3, Unknown
        }

        private OStype _myOStype = OStype.Unknown;

        private const Int32 SPI_GETPLATFORMTYPE = 257;

        // OS status manager
        public OSinfo()
        {
            OperatingSystem osInfo = Environment.OSVersion;
            if (osInfo.Platform == PlatformID.WinCE)
            {
                // GetPlatformType, which calls into coredll.dll, is only reached on WinCE.
                string platformType = GetPlatformType();
                if (platformType == "PocketPC")
                {
                    if (osInfo.Version.Major == 4)
                    {
                        // Major 4: minor 20 and 21 map to the two 2003 values, and any other minor
                        // is Unknown.
                        if (osInfo.Version.Minor == 20) 
                            _myOStype = OStype.WinMob2003;
                        else if (osInfo.Version.Minor == 21) 
                            _myOStype = OStype.WinMob2003SE;
                        else 
                            _myOStype = OStype.Unknown;
                    }
                    else if (osInfo.Version.Major == 5)
                    {
                        if (osInfo.Version.Minor == 1)
                        {
                            _myOStype = OStype.WinMob5_0;
                        }
                        else if (osInfo.Version.Minor == 2)
                        {
                            // Build bounds are checked in ascending order, so the first bound
                            // above the build wins. For example, build 21000 fails <19202 and
                            // <20757 but passes <21234, giving WinMob6_1_4; builds from 23090 up
                            // give WinMob6_5_3.
                            if ( osInfo.Version.Build < 19202 )
                            {
                                _myOStype = OStype.WinMob6_0;
                            }
                            else if ( osInfo.Version.Build < 20757 )
                            {   
                                _myOStype = OStype.WinMob6_1;
                            }
                            else if ( osInfo.Version.Build < 21234 )
                            {
                                _myOStype = OStype.WinMob6_1_4;
                            }
                            else if ( osInfo.Version.Build < 23090 ) {
                                _myOStype = OStype.WinMob6_5;                                
                            }
                            else
                            {
                                _myOStype = OStype.WinMob6_5_3;
                            }
                        }
                        else
                        {
                            _myOStype = OStype.Unknown;
                        }
                    }
                    else
                    {
                        _myOStype = OStype.Unknown;
                    }
                }
                else
                {
                    _myOStype = OStype.WinCE;
                }
            }
            else
            {
                _myOStype = OStype.Unknown;
            }
        }

        /// <summary>
        /// Returns type of operating system
        /// </summary>
        public OStype MyOStype
        {
            get
            {
                return _myOStype;
            }
        }


        // Determine platform
        private String GetPlatformType()
        {
            StringBuilder sb = new StringBuilder(256);
            // A zero result is treated as failure and gives an empty string, which never equals
            // "PocketPC".
            if (SystemParametersInfo(SPI_GETPLATFORMTYPE, 255, sb, 0) != 0)
            {
                return sb.ToString();
            }
            else
            {
                return "";
            }
        }
        [DllImport("coredll.dll")]
        private static extern Int32 SystemParametersInfo(Int32 uiAction, Int32 uiParam, StringBuilder pvParam, Int32 fWinIni);
    }
}
