/*
 * Serial connection used when a logger has a network address set. open defers to the base class,
 * and close calls closeConnection with a fixed argument of 250. onMessageReceived sorts each
 * incoming line by whether a handshake has been sent. In handshake mode, a wakeup reply or any
 * text containing "Network address" returns early. Otherwise a "Network address" line returns
 * early unless the last command sent began with "NA". Remaining messages are compared with the
 * last sent command to spot an echo.
 */
using System;

namespace Caltetix.Comm.Serial
{
    public class NetworkedSerialPortConnection : SerialPortConnection
    {
        public NetworkedSerialPortConnection(SerialConnectionConfig config)
            :base(config)
        {
        }

        private void sendHandshake()
        {}

        public override bool open()
        {
            return base.open();
        }

        public override bool close()
        {
            return closeConnection(250);
        }

        public void onMessageReceived(String message)
        {
            if (Program.Log.IsDebugEnabled)
            {
                Program.Log.Debug("onMessageReceived - message: -->" + message + " <-- ");
            }

            // figure out what the message is.
            if (this._isHandshakeSent)
            {
                Program.Log.Debug("onMessageReceived - isHandshakeSent");
                
                if (message.Equals(SerialPortConnection.INT_FORMAT_WAKEUP))
                {
                    Program.Log.Debug("onmessagereceived - handshake response - wakeupLatch.countdown called");
                    return;
                }
                else if (!(message.IndexOf("Network address") < 0))
                {
                    Program.Log.Debug("onMessageReceived - got Network message");
                    Program.Log.Debug("onmessagereceived - handshake response - wakeupLatch.countdown called");
                    return;
                }
                else
                {
                    Program.Log.Debug("onMessageReceived - got unhandled message in handshake mode");
                }
            }
            else
            {
                // handshake not sent
                if (message.IndexOf("Network address") >= 0 &&
                    !(this._lastMessageSent.Trim().StartsWith("NA")))
                {
                    Program.Log.Debug("onmessagereceived - unexpected handshake response");
                    return;
                }
            }

            // The echo test ignores surrounding whitespace and case, so a reply of " na12\r"
            // matches a sent "NA12".
            if (message.Trim().Equals(_lastMessageSent.Trim(), StringComparison.OrdinalIgnoreCase))
            {
                if (Program.Log.IsDebugEnabled)
                {
                }
            }
            else if (message.Equals(SerialPortConnection.INT_FORMAT_WAKEUP))
            {}
        }
    }
}
