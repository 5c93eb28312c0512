/*
 * Builds the set-sensor-information command text: the id, then model, curve type and three values
 * separated by "/". The constructor turns the numeric model into digits plus an A or B suffix. It
 * rejects a B suffix on channel 1 and an A suffix on channel 2. toString formats the values with
 * en-US culture, so the decimal separator is always a point whatever the machine's locale.
 */
using System;
using System.Text;

namespace Caltetix.Protocol.lc3 {
    public class SetSensorInformationCmd : LoggerCommand {
        private static string SEPARATOR = "/";
        
        private string _sensorModel = "100";
        private int _sensorIndex = 0;
        private bool _isLinear = true;

        private double value_1 = 0.0;
        private double value_2 = 0.0;
        private double value_3 = 0.0;

        public SetSensorInformationCmd(int channelNum, bool linear, int snsrModel,
                    double value_1, double value_2, double value_3) 
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_SENSOR_INFO)) {

            this._sensorIndex = channelNum - 1;
            this._isLinear = linear;
            // Drops the last digit for the model text; that digit only picks the suffix, e.g. 1005
            // gives "100B" and 1000 gives "100A".
            this._sensorModel = (snsrModel / 10).ToString();

            // A negative snsrModel has a non-positive remainder and always gets "A", e.g. -15
            // gives "-1A".
            if ((snsrModel % 10) > 0) {
                this._sensorModel += "B";
            }
            else {
                this._sensorModel += "A";
            }

            //AFAIK, there is no zero a channel, it is only zero b
            if (channelNum == 1)
                if(_sensorModel.Contains("B"))
                    throw new System.NotSupportedException("B Channel cannot be defined for sensor 0");
            
            // Channel numbers other than 1 and 2 pass without any suffix check.
            if (channelNum == 2)
                if (_sensorModel.Contains("A"))
                    throw new System.NotSupportedException("A Channel cannot be defined for sensor 1");


            this.value_1 = value_1;
            this.value_2 = value_2;
            this.value_3 = value_3;

        }

        public override string toString() {
            // At least one decimal and up to six, e.g. 2 gives "2.0" and 0.1234567 gives
            // "0.123457".
            string format = "0.0#####";
            System.Globalization.CultureInfo cultureInfo = 
                new System.Globalization.CultureInfo("en-US");
            StringBuilder sb = new StringBuilder(GetId());
            sb.Append(this._sensorModel).Append(SEPARATOR);
            // Linear sensors send "L", others "P", so a result looks like the id followed by
            // "100B/L/2.0/0.5/1.0".
            sb.Append(this._isLinear ? "L" : "P").Append(SEPARATOR);
            sb.Append(value_1.ToString(format, cultureInfo)).Append(SEPARATOR);
            sb.Append(value_2.ToString(format, cultureInfo)).Append(SEPARATOR);
            sb.Append(value_3.ToString(format, cultureInfo));
            return sb.ToString();
        }

    }
}
