/*
 * Sends the GET_SET_TIME_FORMAT id with no arguments and wraps the single reply in a
 * GetTimeFormatResponse for parsing.
 */
using System;

using Caltetix.Protocol.Response;

namespace Caltetix.Protocol {
  public class GetTimeFormatCmd : LoggerCommand {
    public GetTimeFormatCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_TIME_FORMAT)) {
    }
    public override String toString() {
      return GetId();
    }
    public GetTimeFormatResponse getParsedResponse() {
      return new GetTimeFormatResponse(this.GetResponse());
    }
  }
}
