using System;
using System.Linq;
using System.Text;

namespace Caltetix.Protocol
{
    /// <summary>
    /// One instance covers one table row. The whole table is sent as one command per interval.
    /// </summary>
    public class SetLogarithmicIntervalsCmd : LoggerCommand
    {
        #region Fields
        private const string SLASH = "/";

        /// <summary>
        /// Index of the interval of this command
        /// </summary>
        private int intervalIndex = 0;

        /// <summary>
        /// Length of the interval
        /// </summary>
        private int length = 0;

        /// <summary>
        /// Iterations of respective length
        /// </summary>
        private int iterations = 0; 
        #endregion

        /// <summary>
        /// Private, so every instance has to carry an index, a length and iterations.
        /// </summary>
        private SetLogarithmicIntervalsCmd()
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_LOG_INTERVALS))
        {
        }//ctor private

        /// <summary>
        /// Note: there is no public constructor w/o args so the next command can be created through its index
        /// </summary>
        /// <param name="intervalIndex"> the interval index of the interval (counting starts at 1)</param>
        /// <param name="length">the interval length</param>
        /// <param name="iterations">the interval iterations</param>
        public SetLogarithmicIntervalsCmd(int intervalIndex, int length, int iterations) : this ()
        {
            this.intervalIndex = intervalIndex;
            this.length = length;
            this.iterations = iterations;
        }//ctor

        /// <summary>
        /// Format is the id followed by index/length/iterations, for example index 2, length 20 and
        /// 90 iterations give id + "2/20/90".
        /// </summary>
        public override string toString()
        {
            StringBuilder sb = new StringBuilder(GetId());

            sb.Append(intervalIndex).Append(SLASH);
            sb.Append(length).Append(SLASH);
            sb.Append(iterations);

            return sb.ToString();
        }//toString
    }//SetLogarithmicIntervalsCmd
}
