/*
 * Builds the SET_BAUD_RATE command by appending the rate in decimal to the id. For example, 9600
 * gives the id followed by "9600". The rate is 0 unless it is set.
 */
namespace Caltetix.Protocol {
  public class SetLoggerBaudRateCmd : LoggerCommand {
    int _baudRate = 0;

    public SetLoggerBaudRateCmd() : base((MessageProtocol.GetId(MessageProtocol.Cmds.SET_BAUD_RATE))){ }
    public SetLoggerBaudRateCmd(int baud) : this() {
      this._baudRate = baud;
    }
    public int BaudRate {
      get { return _baudRate; }
      set { _baudRate = value; }
    }
    public override string toString() {
      return GetId() + _baudRate.ToString();
    }
  }
}
