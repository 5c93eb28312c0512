/*
 * Memory status request sent as the bare id. As a ComplexLoggerCommand, all of its collected
 * Responses are parsed together into one GetMemoryStatusResponse.
 */
namespace Caltetix.Protocol.lc2 {
    public class GetMemoryStatusCmd : ComplexLoggerCommand {
        public GetMemoryStatusCmd() 
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_MEMORY_STATUS)) {
        }

        public Response.GetMemoryStatusResponse getParsedResponse() {
            return new Caltetix.Protocol.lc2.Response.GetMemoryStatusResponse(this.Responses);
        }

        public override string toString() {
            return GetId();
        }
    }
}
