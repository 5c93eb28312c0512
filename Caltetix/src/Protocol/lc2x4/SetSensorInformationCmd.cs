/*
 * Formats one sensor's settings into a single slash-separated command. The fields are the id,
 * sensor index, "L" when linear or "P" otherwise, sensor model, and three numbers.
 */
using System;
using System.Text;
using System.Globalization;

namespace Caltetix.Protocol.lc2x4 {
  public class SetSensorInformationCmd : LoggerCommand {
    private static String SEPARATOR = "/";
    int _sensorIndex = 1;
    bool _isLinear = true;
    int _sensorModel = 0;

    double value_1 = 0;
    double value_2 = 0;
    double value_3 = 0;
    public int SensorModel { get { return _sensorModel; } }
    public SetSensorInformationCmd(int sensorIndex, bool isLinear, int sensorModel, double value_1, double value_2, double value_3): base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_SENSOR_INFO)) {
      this._sensorIndex = sensorIndex;
      this._isLinear = isLinear;
      this._sensorModel = sensorModel;
      this.value_1 = value_1;
      this.value_2 = value_2;
      this.value_3 = value_3;
    }
    public override string toString() {
      // Keeps at least one and at most six decimals: 2 becomes "2.0" and 0.1234567 becomes
      // "0.123457".
      String format = "0.0#####";

      // en-US forces a dot as the decimal separator under any device locale, so a number can never
      // read as two fields.
      CultureInfo englishCulture = new CultureInfo("en-US");

      // Example: index 2, linear, model 3, values 1, 0.5 and 0 give the id followed by
      // "2/L/3/1.0/0.5/0.0".
      StringBuilder  buffer = new StringBuilder(GetId());
      buffer.Append(_sensorIndex).Append(SEPARATOR);
      buffer.Append(_isLinear ? "L" : "P").Append(SEPARATOR);
      buffer.Append(_sensorModel).Append(SEPARATOR);
      buffer.Append(value_1.ToString(format, englishCulture)).Append(SEPARATOR);
      buffer.Append(value_2.ToString(format, englishCulture)).Append(SEPARATOR);
      buffer.Append(value_3.ToString(format, englishCulture));
      return buffer.ToString();
    }
  }
}
