/*
 * Holds fixed lookup tables for sensor models as parallel arrays of 33 entries, where index i in
 * each array describes the model whose SensorModels value is i. Static methods translate between a
 * model enum, its model string, its numeric code, its alternate code and its SensorType, either by
 * indexing or by a linear search over these arrays. The arrays must keep the enum's length and
 * order, since position alone ties an entry to its model.
 */
using NLog;

namespace JallaNix.Workspace.Models
{
	/*
	 * This is used internally by the workspace - do not expose to user since it is a one-way mapping
	 */
	public class SensorModel
	{
		/// <summary>
		/// Exact model strings matched by GetEnum; the last entry pairs with GAGE_INVALID.
		/// </summary>
		static readonly string[] _models = new string[33] { "4000", "4050", "41xx", "4200", "4202", "4204", "421X", "4300BX", "4300EX",
									"4300NX", "43xx", "44xx", "45xx", "46xx", "4700", "48xx", "49xx", "63xx", "Main Battery 3V",
									"Backup Battery", "Main Battery 12V", "Logger Thermistor", "Sensor Thermistor", "VSO Set Point",
									"Internal Humidity", "61xx-2, A-axis, Logger ChA (80A)", "61xx-2, B-axis, Logger ChB (80B)",
									"61xx-1, Ch1 (A), Ch2 (B) unused", "Internal - ChA (83A)", "Internal - ChB (83B)",
									"61xx-1, Sensor1 on Ch1 (84A)", "61xx-1, Sensor1 on Ch2 (84B)", "Undefined"
		};

		/// <summary>
		/// Codes repeat (several models share 1 or 3), so a lookup by code returns the first
		/// matching index.
		/// </summary>
		static readonly int[] codes = new int[33] { 3, 1, 1, 3, 1, 0, 1, 1, 5, 1, 1, 1, 1, 1, 1, 1, 1, 1, 97, 95, 87, 86, 85, 99, 89, 800, 801,
										810, 830, 831, 840, 841, -1};
		//Codes 82, 88A, and 88B have been deprecated for 88A and 88B (800, 801)

		/// <summary>
		/// Codes of the sensors whose setting command is answered only after the logger's Enter
		/// prompt.
		/// </summary>
		public static readonly int DUAL_THERM = codes[(int)SensorModels.GAGE_SENSOR_THERMISTOR];
		/// <summary>
		/// Static initializers run in textual order, so codes must stay declared above these two
		/// fields; VSP_4200 reads index 3 and gets 3, DUAL_THERM reads index 22 and gets 85.
		/// </summary>
		public static readonly int VSP_4200 = codes[(int)SensorModels.GAGE_4200];

		/// <summary>
		/// Matches codes for the first 18 entries except index 5, which holds 6 instead of 0; from
		/// index 18 on each entry is 65535, the largest ushort.
		/// </summary>
		static readonly ushort[] _altCodes = new ushort[33] { 3, 1, 1, 3, 1, 6, 1, 1, 5, 1, 1, 1, 1, 1, 1, 1, 1, 1, 65535, 65535, 65535,
											  65535, 65535, 65535, 65535, 65535, 65535, 65535, 65535, 65535, 65535, 65535, 65535};
		/// <summary>
		/// One letter per gage model for the first 18 entries, N/A for the rest.
		/// </summary>
		static readonly string[] _gk403mode = new string[33] { "C", "E", "E", "D", "E", "A", "E", "B", "F", "B", "B", "B", "B", "B", "B", "B",
											 "B", "B", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A", "N/A","N/A"};

		static readonly SensorType[] types = new SensorType[33] { SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE,
											SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE,
											SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE,
											SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE,
											SensorType.VIBRATING_WIRE, SensorType.VIBRATING_WIRE, SensorType.SYSTEM, SensorType.SYSTEM, SensorType.SYSTEM, SensorType.SYSTEM,
											SensorType.SYSTEM, SensorType.SYSTEM, SensorType.SYSTEM, SensorType.MEMS_EXT_BI, SensorType.MEMS_EXT_BI,
											SensorType.MEMS_EXT_UNI, SensorType.MEMS_INT, SensorType.MEMS_INT, SensorType.MEMS_EXT_UNI,
											SensorType.MEMS_EXT_UNI, SensorType.INVALID
														};
		static readonly string[] descriptions = new string[33]
			{
              "Strain Gage", "Strain Gage"
            , "Strain Gage","Strain Gage","Strain Gage","Strain Gage","Strain Gage"
            , "BX Borehole Stressmeter","EX Borehole Stressmeter","NX Borehole Stressmeter"
            , "Embedment Stressmeter","Embedment Jointmeter","Piezometer","Settlement Systems","Temperature transducer"
            , "Pressure Cell", "Load Cell", "Load Bolts"
			, "Main battery 3V","Backup battery","Main battery 12V"
			,"Loggger thermistor","Sensor thermistor","VCO set point"
			, "Internal Humidity"
            , "A biaxial MEMS sensor, A-axis, programmed as Channel 1 of the datalogger (type 80A)"
            , "A biaxial MEMS sensor, B-axis, programmed as Channel 2 of the datalogger (type 80B)"
            , "A uniaxial MEMS sensor programmed as Chan 1 (A) of the datalogger, Chan 2 (B) is not used (type 81A)"
            , "A uniaxial MEMS sensor, mounted in the datalogger enclosure, programmed as Channel A (type 83A)"
            , "A uniaxial MEMS sensor, mounted in the datalogger enclosure, programmed as Channel B (type 83B)"
            , "A uniaxial MEMS sensor programmed as Channel 1 of the datalogger (type 84A)"
            , "A uniaxial MEMS sensor programmed as Channel 2 of the datalogger (type 84B)"
            , "Undefined" 
			};

		/// <summary>
		/// GetType turns the matching index straight into a SensorType, so this order must follow
		/// that enum's order.
		/// </summary>
		public static string[] _typeNames = new string[7] { "Vibrating Wire", "System", "MEMS", "MEMS (Internal Sensors)", "MEMS (External Uniaxial)", "MEMS (External Biaxial)", "Invalid" };
		private static string[] _defaultUnits = new string[22]{	"microstrain","microstrain","microstrain","microstrain","microstrain","microstrain","digits",	//Strain Gages
																"digits","digits","digits","digits","digits","digits",		//Strain Gages and misc
																"digits","digits","digits","digits","digits","digits", 		//Pressure, load, thermistors, battery
																"digits","digits","digits" };	//int humidity, MEMS, GK-403

		private static double[] _defaultMultiplier = new double[5] { 4.062, 0.39102, 3.304, 1.0, 1.0 };


		/// <summary>
		/// Values run 0 to 32 and index every table above.
		/// </summary>
		public enum SensorModels
		{
			GAGE_4000 = 0,
			GAGE_4050,
			GAGE_41XX,
			GAGE_4200,
			GAGE_4202,
			GAGE_4204,
			GAGE_421X,
			GAGE_4300BX,
			GAGE_4300EX,
			GAGE_4300NX,
			GAGE_43XX,
			GAGE_44XX,
			GAGE_45XX,
			GAGE_46XX,
			GAGE_4700,
			GAGE_48XX,
			GAGE_49XX,
			GAGE_63XX,
			GAGE_MAIN_BATTERY_3V,
			GAGE_BACKUP_BATTERY,
			GAGE_MAIN_BATTERY_12V,
			GAGE_LOGGER_THERMISTOR,
			GAGE_SENSOR_THERMISTOR,
			GAGE_VCO_SET_POINT,
			GAGE_INTERNAL_HUMIDITY,
            GAGE_UNIVERSAL_BI_MEMS_A,
            GAGE_UNIVERSAL_BI_MEMS_B,
            GAGE_UNIVERSAL_UNI_MEMS_A,	//deprecated
            GAGE_DUAL_UNI_MEMS_A,
            GAGE_DUAL_UNI_MEMS_B,
            GAGE_DUAL_UNI_TILT_SENSOR_A,
            GAGE_DUAL_UNI_TILT_SENSOR_B,
			GAGE_INVALID
		};

		private string modelId;
		private int code;
		private SensorType type = SensorType.INVALID;
		private string description;

		public static ushort[] AltCodes { get { return _altCodes; } }
		public static int[] Codes { get { return codes; } }
		public static string[] Descriptions { get { return descriptions; } }
		public static string[] Gk403mode { get { return _gk403mode; } }
		public static string[] Models { get { return _models; } }
		public static SensorType[] Types { get { return types; } }


		private SensorModel(string modelId, int code, SensorType type, string description)
		{
			this.code = code;
			this.modelId = modelId;
			this.type = type;
			this.description = description;
		}

		public static int getSensorCode(SensorModels model)
		{
			// Indexes the table directly: GAGE_4300EX (8) gives 5, and a value outside 0 to 32
			// throws IndexOutOfRangeException.
			return codes[(int)model];
		}

		public static int GetAltSensorCode(SensorModels model)
		{
			// GAGE_4204 (5) gives 6 here but 0 from getSensorCode.
			return _altCodes[(int)model];
		}

		public static SensorType GetType(string typeName)
		{
			// The loop stops before the last name, so Invalid is never matched and falls through
			// to SensorType.INVALID like any unknown name; MEMS matches index 2 and returns
			// (SensorType)2.
			for (int i = 0; i < _typeNames.Length - 1; ++i)
			{
				if (_typeNames[i] == typeName)
					return (SensorType)i;
			}
			return SensorType.INVALID;
		}

		public static string GetDescription(int idx)
		{
			// idx is a raw array index with no range check.
			return descriptions[idx];
		}

		public static SensorModels GetEnum(string enumModel)
		{
			int i = 0;

			// Case-sensitive exact match: 4300EX gives GAGE_4300EX, while 4300ex gives
			// GAGE_INVALID.
			foreach (string model in _models)
			{
				if (model == enumModel)
					return (SensorModels)(i);
				++i;
			}
			return SensorModels.GAGE_INVALID;
		}

		public static SensorType GetTypeFromCode(int value)
		{
			SensorType rtnType = SensorType.INVALID;
			// First match wins: 800 gives index 25 and MEMS_EXT_BI; -1 hits the Undefined entry
			// and gives INVALID, as does any code not in the table.
			for (int i = 0; i < codes.Length; i++)
			{
				if (codes[i] == value)
					return types[i];
			}
			return rtnType;
		}

		/*
		 * Conditions which alter the availability of sensor types
		 */
		public static bool isSystemTypeAvailableForLogger(DataLoggerModel model)
		{
			// Returns false whatever the model.
			bool b = false;
			return b;
		}	

	}
}
