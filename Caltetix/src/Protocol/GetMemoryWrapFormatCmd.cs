/*
 * Sends the SET_WRAP_FORMAT id with no arguments as the command text and parses the single reply
 * into a GetMemoryWrapFormatResponse.
 */
using System;

using Caltetix.Protocol.Response;

namespace Caltetix.Protocol {
  public class GetMemoryWrapFormatCmd : LoggerCommand {
    
    public GetMemoryWrapFormatCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_WRAP_FORMAT)) {
    }
    
    public override String toString() {
      return GetId();
    }
    
    public GetMemoryWrapFormatResponse getParsedResponse() {
      return new GetMemoryWrapFormatResponse(GetResponse());
    }
  }
}
