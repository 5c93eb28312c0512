/*
 * Stop-logging command that appends the given stop time to the id exactly as passed.
 * validateTimeEntry checks that same stored text with the inherited validator.
 */
namespace Caltetix.Protocol {
    public class StopLoggingTimeCmd : StopLoggingCmd {
        private string _stopTime;

        public StopLoggingTimeCmd(string stopTime) {
            _stopTime = stopTime;
        }

        public override string toString() {
            return GetId() + _stopTime;
        }

        public bool validateTimeEntry() {
            return validateTimeEntry(_stopTime);
        }
    }
}
