namespace Caltetix.Protocol
{
    /// <summary>
    /// class for the command to enable the logarithmic intervals.
    /// </summary>
    public class SetLogarithmicIntervalsEnableCmd : LoggerCommand
    {
        /// <summary>
        /// Sends the command that enables logarithmic log intervals; the command carries no
        /// arguments.
        /// </summary>
        public SetLogarithmicIntervalsEnableCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_LOG_INTERVALS_ENABLE))
        {
        }

        /// <summary>
        /// Return the id information.
        /// </summary>
        public override string toString()
        {
            return GetId();
        }
    }
}
