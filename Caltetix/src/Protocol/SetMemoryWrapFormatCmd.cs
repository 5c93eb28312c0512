namespace Caltetix.Protocol {
    /// <summary>
    /// Set memory wrap format command
    /// To be used with most recent LC3 loggers
    /// </summary>
    public class SetMemoryWrapFormatCmd : LoggerCommand {

        //Setting to true indicates that memory wrap-around
        //is enabled, and once the memory is full new data will
        //over-write existing data in the memory buffer.

        private bool _isMemoryWrapEnabled = true;

        #region Constructors

        public SetMemoryWrapFormatCmd(bool isMemoryWrapEnabled) : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_WRAP_FORMAT)) {
            _isMemoryWrapEnabled = isMemoryWrapEnabled;
        }
        #endregion Constructors


        public override string toString() {
            // The flag is sent as a trailing 1 or 0 after the command id.
            return GetId() + (_isMemoryWrapEnabled ? "1" : "0");
        }

        #region Methods

        public Caltetix.Protocol.Response.GetMemoryWrapFormatResponse getParsedResponse() {
            return new Caltetix.Protocol.Response.GetMemoryWrapFormatResponse(GetResponse());
        }

        #endregion Methods
    }
}
