/*
 * Builds the display-data-arrays command, whose text is the command ID followed by the requested
 * count; the parameterless constructor leaves the count at 0.
 */
namespace Caltetix.Protocol {
    /// <summary>
    /// Command to get multiple data arrays
    /// </summary>
    public class GetMultipleArraysCmd : LoggerCommand {
        private int _numberOfArrays = 0;

        #region Constructors

        public GetMultipleArraysCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.DISPLAY_DATA_ARRAYS)) {
        }

        public GetMultipleArraysCmd(int numberOfArrays)
            : this() {
            _numberOfArrays = numberOfArrays;
        }

        #endregion Constructors

        public override string toString() {
            return GetId() + _numberOfArrays;
        }

    }
}
