/*
 * Maps data logger model text to the DataLoggerModels enum, from display strings or member names.
 */
using System;

namespace JallaNix.Workspace.Models
{
	public class DataLoggerModel
	{
		public enum DataLoggerModels {LC1, LC2, LC2x4, LC2x16, LC3, INVALID};
		/// <summary>
		/// Each display string sits at its enum value's position, which FromType relies on.
		/// </summary>
		public static string[] types = { "LC-1", "LC-2", "LC-2x4", "LC-2x16", "LC-3", "INVALID"};
		/// <summary>
		/// Matches ignoring case, e.g. "lc-2x4" is index 2, giving LC2x4.
		/// </summary>
		public static DataLoggerModel.DataLoggerModels FromType(string type)
		{
			for (int i = 0; i < types.Length; i++)
			{
				if (types[i].Equals(type, StringComparison.OrdinalIgnoreCase))
					return (DataLoggerModel.DataLoggerModels)i;
			}
			return DataLoggerModel.DataLoggerModels.INVALID;	 
		}
		public static DataLoggerModel.DataLoggerModels fromString(string typeName)
		{
			// An unknown name makes Enum.Parse throw.
			DataLoggerModel.DataLoggerModels value = (DataLoggerModel.DataLoggerModels)Enum.Parse(typeof(DataLoggerModel.DataLoggerModels), typeName, true);

			return value;
		}
	}
}
