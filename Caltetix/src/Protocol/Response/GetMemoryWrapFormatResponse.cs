/*
 * Reads a logger reply as a memory-wrap flag. The flag is true only when the reply starts with
 * "Logging will not stop"; a null or any other reply gives false.
 */
using System;

namespace Caltetix.Protocol.Response {
    public class GetMemoryWrapFormatResponse : LoggerCommand {
        private static string MEMORY_WRAP_ENABLED = "Logging will not stop";
        private bool value = false;

        public GetMemoryWrapFormatResponse()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_TIME_FORMAT)) {
        }

        public GetMemoryWrapFormatResponse(string response) : this() {
            try {
                if (response != null && response.StartsWith(MEMORY_WRAP_ENABLED)) {
                    value = true;
                }
                else {
                    value = false;
                }
            }
            catch(Exception) {
                value = false;
            }
        }

        public override string toString() {
            // Yields "True" or "False", the .NET Boolean string constants.
            return value ? bool.TrueString : bool.FalseString;
        }

        public bool IsMemoryWrapEnabled {
            get { return value; }
        }
    }
}
