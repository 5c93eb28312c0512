/*
 * Serializable IOException subtype built only from a message passed to its base.
 */
using System;
using System.IO;

namespace Caltetix.Comm
{
	[Serializable]
	class ConnectionException : IOException
	{
		public ConnectionException(string message) : base(message) { }
	}
}
