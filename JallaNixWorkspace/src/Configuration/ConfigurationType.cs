/*
 * Declares two enums: the kinds of configuration object, and the kinds of connection, ending in
 * the UNKNOWN and INVALID catch-all values.
 */
namespace JallaNix.Workspace.Configuration
{
    public enum ConfigurationType
    {
        WORKSPACE,
        PROJECT,
        HOLE,
        NETWORK,
        DATA_LOGGER,
        SENSOR,
        PROB_LIB,
        PROBE,
        MODEM,
        ADDR_STRING
    }

    public enum ConnectionType
    {
        SERIAL_PORT_CONNECTION,
        MODEM_CONNECTION,
        NETWORK_CONNECTION,
        UNKNOWN,
        INVALID
    }
}
