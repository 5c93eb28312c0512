/*
 * Builds the DataLogger subclass that matches configuration.Model and passes the configuration on
 * to its constructor.
 */
using JallaNix.Workspace.Models;
using JallaNix.Workspace.Configuration;

namespace Caltetix.Model
{
	public class DataLoggerFactory
	{
		public static DataLogger createDataLogger(DataLoggerConfig configuration)
		{
			DataLogger dataLoggerSetting = null;
			Program.Log.Debug("CREATING DATA LOGGER");
			switch (configuration.Model)
			{
				case DataLoggerModel.DataLoggerModels.LC1:
					dataLoggerSetting = new DataLoggerLC1(configuration);
					break;
				case DataLoggerModel.DataLoggerModels.LC2:
					Program.Log.Debug("CREATING DATA LOGGER LC2");
					dataLoggerSetting = new DataLoggerLC2(configuration);
					break;
				case DataLoggerModel.DataLoggerModels.LC2x4:
					Program.Log.Debug("CREATING DATA LOGGER LC4");
					dataLoggerSetting = new DataLoggerLC2x4(configuration);
					break;
				case DataLoggerModel.DataLoggerModels.LC2x16:
					dataLoggerSetting = new DataLoggerLCx16(configuration);
					break;
				case DataLoggerModel.DataLoggerModels.LC3:
					dataLoggerSetting = new DataLoggerLC3(configuration);
					break;
			}
			// Any model value without a case leaves the result null, so the caller gets null
			// rather than a logger.
			return (dataLoggerSetting);
		}
	}
}
