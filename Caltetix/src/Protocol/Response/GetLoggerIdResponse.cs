/*
 * Extracts the logger ID from a reply such as "Datalogger ID:3002": the text after the
 * 14-character prefix, trimmed.
 */
using System;

namespace Caltetix.Protocol.Response {
  public class GetLoggerIdResponse : LoggerCommand {
    private static String PREFIX = "Datalogger ID:";
    private static int INDEX_OF_VALUE = 14;
    String value;
    public GetLoggerIdResponse():base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_ID)){ }

    public GetLoggerIdResponse(String response):this() {
      //Datalogger ID:3002
      if (response != null && response.StartsWith(PREFIX) && response.Length > 14) {
        value = response.Substring(INDEX_OF_VALUE).Trim();
      } else {
        value = "";
      }
    }

    public override string toString() {
      return value;
    }
  }
}
