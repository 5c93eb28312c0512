/*
 * Parses a logger reply of the form "Date format is …" into a DateFormat.Type. Any reply that is
 * null or lacks that prefix leaves an empty value and INVALID. The no-argument constructor only
 * sets the DATE_FORMAT id.
 */
using System;
using JallaNix.Workspace.Conversions;

namespace Caltetix.Protocol.Response
{
    public class GetDateFormatResponse : LoggerCommand
    {
        private static string PREFIX = "Date format is ";
        /// <summary>
        /// Derived from PREFIX, which is declared first so that it is already set when this static
        /// initializer runs.
        /// </summary>
        private static int INDEX_OF_VALUE = PREFIX.Length;

        private string value;
        private DateFormat.Type _dateFormatValue;

        public GetDateFormatResponse() 
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.DATE_FORMAT))
        {
        }

        public GetDateFormatResponse(string response):this()
        {

            if (response != null && response.StartsWith(PREFIX))
            {
                value = response.Substring(INDEX_OF_VALUE);

                // Strips trailing punctuation and line endings, so "Date format is MM/DD/YY.\r\n"
                // leaves "MM/DD/YY" for fromString.
                value = value.Trim(new char[] { ' ', '\r', '\n', '.' });
                
                _dateFormatValue = DateFormat.fromString(value);

            }
            else
            {
                value = "";
                _dateFormatValue = DateFormat.Type.INVALID;
            }
        }   

        public override string toString() 
        {
            return value;
        }

        public DateFormat.Type DateFormatType
        {
            get { return _dateFormatValue;}
        }
    }
}
