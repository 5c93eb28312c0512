/*
 * Abstract base for connection settings: a subclass sets connectionType, and getConnectionType
 * returns it.
 */
using JallaNix.Workspace.Configuration;

namespace Caltetix.Comm
{
    public abstract class ConnectionConfig
    {
        protected ConnectionType   connectionType;

        public ConnectionType getConnectionType() { return connectionType; }
    }
}
