/*
 * Builds a Connection from either a ConnectionConfig or a DataLoggerConfig, choosing the concrete
 * class by the configured connection type. The ConnectionConfig overload throws on a null config
 * or an unsupported type, but returns null for a modem. The DataLoggerConfig overload logs instead
 * of throwing for modem and unknown types, and returns null for them. It also returns null when
 * building a plain serial connection fails. Callers of either overload must therefore check the
 * result for null.
 */
using System;
using JallaNix.Workspace.Configuration;
using Caltetix.Comm.Serial;

namespace Caltetix.Comm
{
    public class ConnectionFactory
    {
        public static Connection createConnection(ConnectionConfig config)
        {

            if (null == config) {
                throw new ConnectionException("Connection configuration is null");
            }

            Connection connection = null;

            switch (config.getConnectionType()) 
            {
                case JallaNix.Workspace.Configuration.ConnectionType.SERIAL_PORT_CONNECTION:
                    // The cast assumes any config reporting SERIAL_PORT_CONNECTION is a
                    // SerialConnectionConfig; a config of another class would fail here with an
                    // InvalidCastException.
                    connection = new SerialPortConnection((SerialConnectionConfig)config);
                    break;

                case JallaNix.Workspace.Configuration.ConnectionType.MODEM_CONNECTION:
                    // MODEM falls through with a null result rather than throwing, so
                    // callers must check for null.
                    connection = null;
                    break;
           
                default:
                    Program.Log.Error("Received request for unsupported connection type: " + config.getConnectionType().ToString());
                    throw new ConnectionException("Unsupported connection type: " + config.getConnectionType().ToString());
            }
                   
            return connection;
        }

        public static Connection createConnection(DataLoggerConfig config)
        {
            Connection connection = null;

            switch (config.ConnType)
            {
                case JallaNix.Workspace.Configuration.ConnectionType.SERIAL_PORT_CONNECTION:
                    // default timeout & network enabled to false
                    SerialConnectionConfig serialConfig = new SerialConnectionConfig(config.ConnDirectPort);
                    serialConfig.BaudRate = config.ConnDirectBaudRate;
                    
                    // With network addressing enabled, the address is always copied, but
                    // IsNetworkAddressEnabledSet alone decides between the networked subclass and
                    // a plain serial connection.
                    if (config.IsNetworkAddressEnabled)
                    {
                        serialConfig.NetworkAddress = config.ConnNetworkAddress;
                        serialConfig.IsNetworkEnabled = config.IsNetworkAddressEnabledSet;
                        if(config.IsNetworkAddressEnabledSet)
                            connection = new NetworkedSerialPortConnection(serialConfig);
                        else
                            connection = new SerialPortConnection(serialConfig);
                    }
                    else
                    {
                        // Only this path catches constructor errors: success returns at once,
                        // while failure is logged and falls through to return null.
                        try
                        {
                            return new SerialPortConnection(serialConfig);
                        }
                        catch (Exception e)
                        {
                            Program.Log.Error("error creating connection", e);
                            connection = null;
                        }
                    }
                    break;

                // A modem request only logs, so connection stays null.
                case ConnectionType.MODEM_CONNECTION:
                    Program.Log.Debug("creating modem connection");
                    break;

                // Unlike the other overload, an unknown type is logged and yields null instead of
                // an exception.
                default:
                    Program.Log.Error("Unknown connection type requested.");
                    break;
            }
            Program.Log.Debug("createConnection exit");
            return connection;
        }
    }
}
