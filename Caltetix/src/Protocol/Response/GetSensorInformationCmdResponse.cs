/*
 * Holds per-channel sensor settings read from a logger reply: gage type, zero reading, gage factor
 * and offset, polynomial coefficients and enabled flags. A subclass fills the protected arrays and
 * clears isValidResponse when the reply cannot be read. The getters here only index those arrays
 * by channel number, with no checks.
 */
using System.Windows.Forms;

namespace Caltetix.Protocol.Response {
    public abstract class GetSensorInformationCmdResponse:LoggerCommand {

        /// <summary>
        /// Starts true, so a subclass that never clears it reports success; once it is cleared, the
        /// arrays may be null or only partly filled.
        /// </summary>
        protected bool isValidResponse = true;

        /// <summary>
        /// The arrays stay null until a subclass allocates them, so a getter called before that
        /// throws NullReferenceException, and a channel outside 0..channels-1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        protected bool[] isPolynomial = null;
        protected bool[] isChanEnabled = null;
        protected int[] gageType = null;
        protected int channels = -1;
        protected double[] zeroReading=null;
        protected double[] gageFactor = null;
        protected double[] gageOffset=null;
        protected double[] polyAcoef = null;
        protected double[] polyBcoef = null;
        protected double[] polyCcoef = null;
        
        //LC3 
        protected static string DISABLED = "DISABLED";
        /// <summary>
        /// These tags mark each value in a reply line; a value is read as the text from the end of
        /// one tag to the start of the next.
        /// </summary>
        protected static string GAGE_TYPE = "GT:";
        protected static string ZERO_READ = "ZR:";
        protected static string GAGE_FACTOR = "GF:";
        protected static string GAGE_OFFSET = "GO:";
        protected static string POLY_A_COEF = "PA:";
        protected static string POLY_B_COEF = "PB:";
        protected static string POLY_C_COEF = "PC:";
      

        public GetSensorInformationCmdResponse():base(MessageProtocol.GetId(MessageProtocol.Cmds.SET_SENSOR_INFO)) {           
        }

        public bool IsValidResponse {
            get { return isValidResponse; }
        }

        public bool polynomialConversionEnabled(int chan) {
            return isPolynomial[chan];
        }

        public override string toString() {
            return GetId();
        }

        public int getGageType(int chan) {
            return gageType[chan];
        }

        public double getZeroReading(int chan) {
            return zeroReading[chan];
        }

        public double getGageFactor(int chan) {
            return gageFactor[chan];
        }

        public double getGageOffset(int chan) {
            return gageOffset[chan];
        }

        public double getPolynomialCoefA(int chan) {
            return polyAcoef[chan];
        }

        public double getPolynomialCoefB(int chan) {
            return polyBcoef[chan];
        }

        public double getPolynomialCoefC(int chan) {
            return polyCcoef[chan];
        }

        public bool isSensorEnabled(int chnl) {
            return isChanEnabled[chnl];
        }
    }
}
