/*
 * Receives notice of a connection opening or closing, identified by id, and of each incoming
 * message.
 */
using System;

namespace Caltetix.Comm
{
    public interface IConnectionListener
    {
        void onConnectionOpen(String connectionId);

        void onConnectionClosed(String connectionId);

        void onMessageReceived(String message);        
    }
}
