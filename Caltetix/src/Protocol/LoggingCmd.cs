using System;
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
    /// <summary>
    /// To be extended by all command strings associated with logging.
    /// </summary>
    public abstract class LoggingCmd : LoggerCommand
    {
        /// <summary>
        /// Kept as a field so each time check splits on ':' without building a new array.
        /// </summary>
        private char[] colon = new char[] { ':' };

        protected LoggingCmd(string messageId) : base( messageId ) {}

        /// <summary>
        /// Return a command string based on the current selected options
        /// </summary>
        /// <returns>The command string</returns>
        public override string toString()
        {
            return GetId();
        }

        /// <summary>
        /// Get the response that the datalogger returned.
        /// </summary>
        /// <returns>The response</returns>
        public StartLoggingResponse getParsedResponse()
        {
            // Every logging command parses its reply as a start-logging response, including
            // StopLoggingCmd.
            return new StartLoggingResponse( GetResponse() );
        }

        /// <summary>
        /// Accepts H:MM or HH:MM with the hour at most 24 and the minute at most 59, so "9:05" and
        /// "24:00" pass, while "9:5" and "12:60" fail.
        /// </summary>
        protected bool validateTimeEntry(string time)
        {
            bool _valid = true;
            if (!time.Contains(":"))
            {
                _valid = false;
            }
            else if (time.Length < 4)
            {
                _valid = false;
            }

            // The split runs even after the checks above fail; a string with no colon has no
            // second token, so it throws and is caught as invalid.
            try
            {
                string[] _tokens = time.Split( colon );
                string _hour = _tokens[ 0 ];
                string _min = _tokens[ 1 ];

                if( _min.Length < 2 )
                {
                    _valid = false;
                }
                else
                {
                    int _h = Int32.Parse( _hour );
                    int _m = Int32.Parse( _min );

                    // Negative values get through this check, because only the upper limits are
                    // tested.
                    if( 24 < _h || 59 < _m ) _valid = false;                    
                }
            }

            catch (FormatException)
            {
                _valid = false;
            }

            catch (Exception)
            {
                _valid = false;
            }

            return _valid;
        }

    }
    // end LoggingCmd class
}
