/*
 * Holds settings for a serial-port connection: a port name fixed at construction, plus a settable
 * baud rate, network address and network-enabled flag. The constructor sets the inherited
 * connection type to serial.
 */
using System;
using JallaNix.Workspace.Configuration;

namespace Caltetix.Comm.Serial
{
    public class SerialConnectionConfig : ConnectionConfig
    {
        private string _port;
        private int _networkAddress;
        private bool _isNetworkEnabled;
        /// <summary>
        /// Stays 0 until the setter is called; no setter here checks the value.
        /// </summary>
        private int _baudRate = 0;

        public SerialConnectionConfig(String port)
        {
            connectionType = ConnectionType.SERIAL_PORT_CONNECTION;
            // Port has no setter, so this is the only place it is assigned; a null argument is
            // stored as given.
            _port = port;
        }

        public String Port
        {
            get { return _port; }
        }

        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        public int NetworkAddress
        {
            get { return _networkAddress; }
            set { _networkAddress = value; }
        }

        public bool IsNetworkEnabled
        {
            get { return _isNetworkEnabled; }
            set { _isNetworkEnabled = value; }
        }
    }
}
