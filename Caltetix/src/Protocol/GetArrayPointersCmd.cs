/*
 * Sends the GET_ARRAY_POINTER id alone as the command text and hands the single reply to
 * GetArrayPointersResponse for parsing.
 */
using System;

using Caltetix.Protocol.Response;

namespace Caltetix.Protocol {
  public class GetArrayPointersCmd : LoggerCommand {
    public GetArrayPointersCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_ARRAY_POINTER)) {
    }

    public override String toString() {
      return GetId();
    }

    public GetArrayPointersResponse getParsedResponse() {
      return new GetArrayPointersResponse(GetResponse());
    }
  }
}
