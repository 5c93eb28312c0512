/*
 * Builds the set-ID command on the same GET_SET_ID code as the ID query; toString appends
 * DataLoggerID right after the code, with no separator.
 */
using System;

namespace Caltetix.Protocol
{
    public class SetDataLoggerIdCmd : LoggerCommand
    {
        #region Fields
        /// <summary>
        /// Starts empty, so until DataLoggerID is set the command text equals the bare ID-query
        /// code.
        /// </summary>
        private String _dataLoggerID = "";
        #endregion

        public SetDataLoggerIdCmd() 
            : base(MessageProtocol.GetId(MessageProtocol.Cmds.GET_SET_ID))
        { }

        /// <summary>
        /// getter/setter for the datalogger ID
        /// </summary>
        public string DataLoggerID
        {
            get
            {
                return _dataLoggerID;
            }
            set
            {
                _dataLoggerID = value;
            }
        }//DataLoggerID

        public override string toString()
        {

            return GetId() + _dataLoggerID;

        }//toString
    }//SetDataLoggerIdCmd
}
