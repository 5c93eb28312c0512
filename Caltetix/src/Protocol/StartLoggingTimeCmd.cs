namespace Caltetix.Protocol
{
    using System;

    /// <summary>
    /// used to defer logging cycle to a specified time of day
    /// </summary>
    public class StartLoggingTimeCmd : StartLoggingCmd
    {
        private string _startTime;

        public StartLoggingTimeCmd(string startTime)
            : base()
        {
            if (startTime.Length < 5)
            {
                // A short time is padded to HH:MM. For example, "9:30" becomes "09:30" and "12:5"
                // becomes "12:05".
                string[] time = startTime.Split(':');
                if (time[0].Length == 1)
                    startTime = "0" + startTime;
                else
                {
                    time[1] = "0" + time[1];
                    startTime = string.Join(":", time);
                }
            }
            _startTime = startTime;
        }

        public override string toString()
        {
            // The command text is the id followed directly by the time, with no separator.
            return GetId() + _startTime;
        }

        /// <summary>
        /// checks the the starting time for starting the logging cycle
        /// </summary>
        /// <return>
        /// <c>true</c> if starting time was set correctly, false otherwise
        /// </return>
        public bool validateTimeEntry()
        {
            // This validates the padded form stored in the constructor.
            return validateTimeEntry(_startTime);
        }
    }
}
