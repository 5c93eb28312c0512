/*
 * Behaviour of the LC1 logger model on top of the single-channel logger. It fixes the data
 * collection tolerance at 5 and reports single reads as unsupported. It saves the last array
 * number as the user position. Model verification sends a BackUpUserPointerCmd and accepts the
 * logger only when the reported user position is positive.
 */
using Caltetix.Protocol;
using Caltetix.Protocol.Response;
using JallaNix.Workspace.Configuration;

namespace Caltetix.Model
{
    public class DataLoggerLC1 : DataLoggerSingleChannel
    {
        private static int MAX_DATA_COLLECTION_INTERVAL_TOLERANCE = 5;
        
        public DataLoggerLC1(DataLoggerConfig config) 
            : base(config)
        {
        }

        public override int getDataCollectionResponseTolerance()
        {
            return MAX_DATA_COLLECTION_INTERVAL_TOLERANCE;
        }

        /// <summary>
        /// Battery voltage is not checked for this logger model.
        /// </summary>
        /// <returns>always false
        /// </returns>
        public override bool isBatteryVoltageLow()
        {
            bool isBatteryLow = false;
            return isBatteryLow;
        }

        public override bool isSingleReadSupported()
        {
            return false;
        }

        public override void saveUserPosition()
        {
            // A value of -1 or lower means no array has been recorded, so nothing is saved.
            if (lastArrayNumber > -1)
            {
                try 
                {
                    _configuration.UserPosition = lastArrayNumber;
                    // A failed save is logged, not rethrown, so the in-memory UserPosition may
                    // differ from what is stored.
                    _configuration.save();
                }
                catch (JallaNix.Workspace.Configuration.CaltetixConfigurationException e)
                {
                    Program.Log.Error("ERROR saving user position - " + e);
                }            
            }
        }

        public override bool verifyModel()
        {
            Protocol.lc1.BackUpUserPointerCmd userCmd = new Protocol.lc1.BackUpUserPointerCmd();

            // The response is parsed only after this call has waited up to the command response
            // tolerance.
            sendMessageAndWait(userCmd, getCommandResponseTolerance());

            Protocol.lc1.Response.BackupUserPointerCmdResponse userResponse = userCmd.getParsedResponse();

            // Only a position of 1 or more passes verification; 0 or a negative value makes
            // verifyModel return false.
            int userPosition = userResponse.UserPosition;

            //Check to see if command get through correctly based on user position.
            return (userPosition > 0);
        }
    }
}
