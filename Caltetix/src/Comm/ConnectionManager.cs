/*
 * Lazily creates one shared instance that hands connection creation, for either config type,
 * straight to ConnectionFactory.
 */
using JallaNix.Workspace.Configuration;

namespace Caltetix.Comm
{
	public class ConnectionManager
	{
		private static ConnectionManager connMgr = null;

        /// <summary>
        /// Private, so the only way to get an instance is getConnectionManager.
        /// </summary>
        private ConnectionManager()
        {

        }

		public static ConnectionManager getConnectionManager()
		{
			if (null == connMgr)
			{
				connMgr = new ConnectionManager();
			}

			return connMgr;
		}

        public Connection getConnection(ConnectionConfig config)
        {
            return ConnectionFactory.createConnection(config);
        }
        public Connection getConnection(DataLoggerConfig config)
		{
			return ConnectionFactory.createConnection(config);
		}
	}
}
