/*
 * Command that sets the logger date format. Its text is the DATE_FORMAT id followed by the code of
 * DateFormatType, so the property should be set before sending. Otherwise the enum's default value
 * is encoded. The reply is parsed by GetDateFormatResponse.
 */
using System;
using Caltetix.Protocol.Response;
using JallaNix.Workspace.Conversions;

namespace Caltetix.Protocol
{
    public class SetDateFormatCmd : LoggerCommand
    {
        // DateFormat to be set
        private DateFormat.Type _dateFormat;

        public SetDateFormatCmd() 
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.DATE_FORMAT))
        {
            
        }


        public override string toString() {
            return GetId() + DateFormat.getCode(_dateFormat);
        }


        public GetDateFormatResponse getParsedResponse()
        {
            // Parses GetResponse again on every call, giving a fresh object each time.
            return new GetDateFormatResponse(GetResponse());
        }

        public DateFormat.Type DateFormatType
        {
            get { return _dateFormat;   }
            set { _dateFormat = value;  }
        }

    }
}
