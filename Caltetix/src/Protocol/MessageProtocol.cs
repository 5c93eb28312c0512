using System;

namespace Caltetix.Protocol
{
    /// <summary>
    /// Maps Cmds values to logger codes by position in _cmdStrings.
    /// </summary>
    public class MessageProtocol {
         //Array have to be same as Cmd enum code
         private static string[] _cmdStrings = new string[] {
            "B", //BackupUserPointer
            "BR", //SET BAUD RATE
            "C", //GetCurrentClock
            "CS", //SetClock
            "D",//DataDispHeader1.................
            "DF", //Display Format DMY/YMD
            "", //CONNECT,
            "E", //DISCONNECT,
            "E", //END_COMM,
            "G",//SetSensorInfo
            "ID",//ParseGetID, SetID
            "LC",//SetLinearConversion
            "L",//GetSetLogIntervals,
            "LE",//SetLogIntervalEnable,
            "LD",//SetLogIntervalsDisable,
            "M",//GetMonitorStatus,
            "ME",//SetMonitorEnable,
            "MD",//SetMonitorDisable,
            "MS",//GetMemoryStatus,
            "N",//GetNextReadTime,
            "NA",//ParseGetNetworkAddress,
            "NA",//ParseSetNetworkAddress,
            "NS",//GetNetworkStatus,
            "NE",//SetNetworkEnable,
            "ND", //SetNetworkDisable,
            "PC", //SetPolynomialConversion
            "P",//GetArrayPointer,
            "P",//SetArrayPointer,
            "R",//ResetMemory,
            "TR0",//ParseResetTrapCount,
            "RT",//GetReadingsTotal,
            "S",//GetDataLoggerStatus,
            "SS",//GetSystemStatus,
            "SC",//GetScanInterval, SetScanInterval,
            "SP",//ParseStopLogging,
            "ST",//ParseStartLogging,
            "SV",//GetSoftwareVer,
            "TES",//ParseRunSystemTest,
            "TF",//ParseGetTimeFormat
            "TR",//Get Trap Count
            "TR0",//Set Trap Count
            "WF",//Wrap Format
            "ss",//Set Array Displayed
            "UF",
            "Á" //Character INIT_FIRMWARE_UPDATE
            , "X",
             "ZZ" //INVALID
        };

        /// <summary>
        /// Order must match _cmdStrings entry for entry, because the enum's integer value is used
        /// as the array index.
        /// </summary>
        public enum Cmds {
            BACKUP_USER_POINTER, 
            SET_BAUD_RATE,
            GET_CURR_CLOCK,
            SET_CLOCK,
            DISPLAY_DATA_ARRAYS,
            DATE_FORMAT,
            CONNECT,
            DISCONNECT,
            END_COMM,
	        SET_SENSOR_INFO,
            GET_SET_ID,
            SET_LINEAR_CONVERSION,
            GET_SET_LOG_INTERVALS,
            SET_LOG_INTERVALS_ENABLE,
            SET_LOG_INTERVALS_DISABLE,
            GET_MONITOR_STATUS,
            SET_MONITOR_ENABLE,
            SET_MONITOR_DISABLE,
            GET_MEMORY_STATUS,
            GET_NEXT_READ_TIME,
            GET_NETWORK_ADDRESS,
            SET_NETWORK_ADDRESS,
            GET_NETWORK_STATUS,
            SET_NETWORK_ENABLE,
            SET_NETWORK_DISABLE,
            SET_POLYNOMIAL_CONVERSION,
            GET_ARRAY_POINTER,
            SET_ARRAY_POINTER,
            RESET_MEMORY,
            RESET_TRAP_COUNT,
            GET_READINGS_TOTAL,
            GET_DATALOGGER_STATUS,
            GET_SYSTEM_STATUS,
            GET_SET_SCAN_INTERVAL,
            STOP_LOGGING,
            START_LOGGING,
            GET_SOFTWARE_VER,
            RUN_SYSTEM_TEST,
            GET_SET_TIME_FORMAT,
            GET_TRAP_COUNT,
            SET_TRAP_COUNT_0,
            SET_WRAP_FORMAT,
            SET_ARRAY_NUMBER_DISPLAY,
            UPDATE_FIRMWARE,
            INIT_FIRMWARE_UPDATE,
            GET_SINGLE_READ,
            INVALID
        }

        /// <summary>Seconds to wait for the reply to one sensor command.</summary>
        public const int MAX_COMMAND_TIMEOUT = 5;
        /// <summary>
        /// Passed as the expected number of replies of sendMessageAndWait, so the wait is split
        /// into this many sleeps between one command and the next.
        /// </summary>
        public const int MAX_SLEEP_BETWEEN_COMMANDS = 1;

        private string commandCode = "ZZ";
        private Cmds _command = Cmds.INVALID;

        private MessageProtocol(string commandCode){
            this.commandCode = commandCode;
        }

        private MessageProtocol(Cmds code){
             _command = code;
        }

        private MessageProtocol(char commandCode){
            this.commandCode = "";
            this.commandCode += commandCode;
        }

        private MessageProtocol(char[] commandArray){
            commandCode = new string(commandArray);
        }
        

        public static Cmds getEnum(string commandCode){
            // IndexOf returns the first match, so codes used twice ("E", "NA", "P", "TR0") always
            // map to the earlier command, and "" maps to CONNECT.
            int index = Array.IndexOf(_cmdStrings, commandCode);
            
            // Index Length-1 is the "ZZ" entry; it and any unknown code both return INVALID.
            if ( index < 0 || index > _cmdStrings.Length-2) {//-2 accounts for ZZ
                Program.Log.Warn("CommandCode [" + commandCode + "] could not be translated.  Returning null");
                return Cmds.INVALID;
            }//End if
           return (Cmds)index; 
         }//End function.

        public static string GetId(Cmds code){
            // No range check: a Cmds value outside the table throws IndexOutOfRangeException.
            return _cmdStrings[(int)code];
        }//End function.

        public override string ToString()
        {
            return commandCode;
        }

        public string GetValue()
        {
            return commandCode;
        }
    }//End class.
}//End namespace.
