/*
 * Sends the DISPLAY_DATA_ARRAYS id followed by the digit 1. As a complex command, it passes all
 * collected Responses to GetSingleArrayResponse.
 */
using System;

using Caltetix.Model;
using Caltetix.Protocol.Response;

namespace Caltetix.Protocol {
  public class GetSingleArrayCmd : ComplexLoggerCommand {
    public GetSingleArrayCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.DISPLAY_DATA_ARRAYS)) {
    }

    public override String toString() {
      return GetId() + 1;
    }

    public GetSingleArrayResponse getParsedResponse() {
      return new GetSingleArrayResponse(Responses);
    }
  }
}
