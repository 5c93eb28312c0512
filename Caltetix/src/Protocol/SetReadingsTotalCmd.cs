/*
 * Builds the command that sets how many readings the logger keeps from the logger setting of the
 * chosen total, which defaults to THOUSAND, and parses the reply.
 */
using Caltetix.Protocol.Response;
using JallaNix.Workspace.Models;
using System;

namespace Caltetix.Protocol {
    /// <summary>
    /// Set total array elements to save
    /// </summary>
    public class SetReadingsTotalCmd : LoggerCommand {
        private TotalReadings.Type _totalReadings = TotalReadings.Type.THOUSAND;

        #region Constructors

        public SetReadingsTotalCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_READINGS_TOTAL)) {
        }

        public void setTotalReadings(TotalReadings.Type totalReadings) {
            _totalReadings = totalReadings;
        }

        #endregion Constructors

        /// <summary>
        /// The suffix is the setting text before its first "000", trimmed; e.g. a setting of "4000"
        /// would give "4". A setting without "000" makes IndexOf return -1 and Substring throw.
        /// </summary>
        public override string toString() {
            String seq = TotalReadings.getLoggerSetting(_totalReadings);
            int index = seq.IndexOf("000");
            seq = seq.Substring(0, index).Trim();
            return GetId().Trim() + seq;
        }

        /// <summary>
        /// Retrieve a near-model object of the response
        /// </summary>
        /// <returns></returns>
        public GetReadingsTotalResponse getParsedResponse() {
            return new GetReadingsTotalResponse(GetResponse());
        }
    }
}
