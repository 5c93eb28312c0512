/*
 * Builds the RESET_MEMORY command, whose text is only its id.
 */
using System;

namespace Caltetix.Protocol {
  public class ResetMemoryCmd : LoggerCommand {
    public ResetMemoryCmd() : base(MessageProtocol.GetId(MessageProtocol.Cmds.RESET_MEMORY)) { }
    public override String toString() {
      return GetId();
    }
  }
}
