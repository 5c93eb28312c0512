using System.Globalization;
using System.Text;

namespace Caltetix.Protocol.lc2 {
    /// <summary>
    /// <para>Main Class: SetSensorInformationCmd</para>
    /// 
    /// <para>This class is to set sensors information</para>
    /// <para>Constructor: SetSensorInformationCmd(int sensorModel,
    ///                 double value_1,
    ///                 double value_2,
    ///                 double value_3)</para>
    /// <para>
    /// The sensor model and the three values are formatted into a set sensor information command.</para>
    /// </summary>
    public class SetSensorInformationCmd:LoggerCommand {

        /// <summary>
        /// Sits between fields; nothing is placed after the last value.
        /// </summary>
        private const string SEPARATOR = "/";

        private int _sensorModel = 0;

        public int SensorModel {
            get { return _sensorModel; }
        }

        private double value_1 = 0;

        private double value_2 = 0;

        private double value_3 = 0;

        /// <summary>
        /// Constructor: SetSensorInformationCmd(int sensorModel,
        ///                 double value_1,
        ///                 double value_2,
        ///                 double value_3)
        /// The sensor model and the three values are formatted into a set sensor information command.
        /// </summary>
        /// <param name="sensorModel"></param>
        /// <param name="value_1"></param>
        /// <param name="value_2"></param>
        /// <param name="value_3"></param>
        public SetSensorInformationCmd(int sensorModel, double value_1, double value_2, double value_3) :
            base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_SENSOR_INFO)) {
            _sensorModel = sensorModel;
            this.value_1 = value_1;
            this.value_2 = value_2;
            this.value_3 = value_3;
        }

        /// <summary>
        /// Format "0.0#####" always shows at least one decimal and at most six, so 2 becomes "2.0"
        /// and 1.23456789 becomes "1.234568". The en-US culture makes the decimal mark a dot on any
        /// machine.
        /// </summary>
        public override string toString() {            
            string decFormat = "0.0#####";
            CultureInfo englishCulture=new CultureInfo("en-US");
            StringBuilder tmpCmd = new StringBuilder(GetId());
            tmpCmd.Append(_sensorModel).Append(SEPARATOR);
            tmpCmd.Append(value_1.ToString(decFormat, englishCulture)).Append(SEPARATOR);
            tmpCmd.Append(value_2.ToString(decFormat, englishCulture)).Append(SEPARATOR);
            tmpCmd.Append(value_3.ToString(decFormat, englishCulture));
            return tmpCmd.ToString();
        }
    }
}
