/*
 * Builds the logger command text for SET_ARRAY_NUMBER_DISPLAY from its MessageProtocol id and a
 * fixed argument string.
 */
using System.Windows.Forms;

using BelveLio.Dialogs;

namespace Caltetix.Protocol
{
    /// <summary>
    /// Wrapper for "?" command
    /// </summary>
    public class SetArrayNumberDisplayCmd : LoggerCommand {
        private static string ENABLE_ARRAY_NUMBER_DISPLAY = "0";

        public SetArrayNumberDisplayCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_ARRAY_NUMBER_DISPLAY)) { }

        /// <summary>
        /// Appends the argument directly after the id, with no separator.
        /// </summary>
        public override string toString() { 
			return GetId() + ENABLE_ARRAY_NUMBER_DISPLAY; 
		}
    }
}
