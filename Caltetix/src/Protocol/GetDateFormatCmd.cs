/*
 * Builds the date-format query, whose text is only the DATE_FORMAT id ("DF"); GetParsedResponse
 * wraps the raw reply from GetResponse in a GetDateFormatResponse.
 */
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol
{
    public class GetDateFormatCmd : LoggerCommand
    {
        public GetDateFormatCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.DATE_FORMAT)){
        }//End.

        public override string toString()
        {
            return GetId();
        }

        public GetDateFormatResponse GetParsedResponse(){
            return new GetDateFormatResponse(GetResponse());
        }
    }//End class
}//End namespace.
