/*
 * Turns the logger's reply to the time-format command into a trimmed text value and a
 * TimeFormat.Type. The class is itself a LoggerCommand built on the GET_SET_TIME_FORMAT id ("TF").
 */
using System;
using JallaNix.Workspace.Conversions;

namespace Caltetix.Protocol.Response
{
    public class GetTimeFormatResponse : LoggerCommand{
        private string _value; 
        private TimeFormat.Type _timeFormatValue;//IT7
        static private string PREFIX = "Time format is ";
        /// <summary>
        /// 15 is the length of PREFIX, so Substring starts right after it; "Time format is X.\r\n"
        /// leaves "X.\r\n", and the trim below reduces that to "X".
        /// </summary>
        static private int INDEX_OF_VALUE = 15;

        public GetTimeFormatResponse() : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_TIME_FORMAT)){
        }

        public GetTimeFormatResponse(string response) : this(){
            // A null response or a different prefix gives an empty value and INVALID,
            // and no exception is thrown.
            if((null != response) && (response.StartsWith(PREFIX))){
                _value = response.Substring(INDEX_OF_VALUE);
                // Trim strips spaces, CR, LF and periods only from the two ends of the value, not
                // from its middle.
                _value = _value.Trim(new char[]{' ', '\r', '\n', '.'});
                _timeFormatValue = TimeFormat.fromString(_value);
            }else{
                _value = "";
                _timeFormatValue = TimeFormat.Type.INVALID;
            }
        }

        public override string toString()
        {
            return _value;
        }

        public TimeFormat.Type TimeFormatType{
            get{ return _timeFormatValue;}
        }
    }
}
