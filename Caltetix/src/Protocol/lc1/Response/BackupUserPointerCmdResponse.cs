/*
 * Parses the backup-user-pointer reply into three integers. The constructor keeps every token that
 * contains a colon, then reads the first three kept tokens as memory status, output position and
 * user position. Each value starts at -1 and stays -1 when it can't be read.
 */
using System;
using System.Collections.Generic;

namespace Caltetix.Protocol.lc1.Response
{
    public class BackupUserPointerCmdResponse: LoggerCommand
    {
        private int                 _memoryStatus = -1;
        private int                 _outputPosition = -1;
        private int                 _userPosition = -1;
        /// <summary>
        /// Holds the colon-bearing tokens in reply order; position 0, 1 and 2 map to the three
        /// properties.
        /// </summary>
        private List<String>        _pointers = new List<string>();
        

        public BackupUserPointerCmdResponse():
            base(MessageProtocol.GetId(MessageProtocol.Cmds.BACKUP_USER_POINTER))
        {
        }

        public BackupUserPointerCmdResponse(string response)
            :this()
        {
            // With a null reply the list stays empty and all three values stay -1.
            if (null == response)
                return;

            string   delimiter = "  ";
            // The delimiter string becomes two space characters, so the reply is split at every
            // single space and runs of spaces leave empty tokens. A value must therefore be
            // attached to its colon, as in "X:5"; "X: 5" keeps only "X:", which has no number
            // after it.
            string[] values = response.Split(delimiter.ToCharArray());

            foreach (string value in values)
            {
                if (value.Contains(":"))
                {
                    _pointers.Add(value.Trim());
                }
            }

            // For the reply "A:5 B:12 C:7" this gives 5, 12 and 7.
            _memoryStatus = getIntegerValue(0);
            _outputPosition = getIntegerValue(1);
            _userPosition = getIntegerValue(2);

            return;
        }

        /// <summary>
        /// Get the pointer at the given index as an integer.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private int getIntegerValue(int index)
        {
            // Returned unchanged when the index is past the kept tokens or the text after the
            // colon is not an integer; the error is logged.
            int     value = -1;
            String  valueAsString = "";

            try
            {
                
                valueAsString = _pointers[index];
                // Takes the text after the first colon and trims it, so "B:12" gives 12.
                value = Convert.ToInt32(valueAsString.Substring(valueAsString.IndexOf(":")+1).Trim());
            }
            catch (Exception ex)
            {
                Program.Log.Error("Error parsing array pointers: " + ex.Message);
            }


            return value;
        }

        public override string toString()
        {
            return GetId();
        }

        public int MemoryStatus { get { return _memoryStatus; } }

        public int OutputPosition { get { return _outputPosition; } }

        public int UserPosition { get { return _userPosition; } }

    }
}
