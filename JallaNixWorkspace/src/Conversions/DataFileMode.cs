using System;

namespace JallaNix.Workspace.Conversions
{
    /// <summary>
    /// What a download does with the data file. Stored by name in the configuration.
    /// </summary>
    public class DataFileMode
    {
        /// <summary>
        /// The index matches the Type value.
        /// </summary>
        private static String[] _names = { "Append data to existing file", "Write data to new file", "Create new file then append data" };
        public enum Type { APPEND_TO_THE_END = 0, WRITE_TO_NEW_FILE = 1, CREATE_NEW_FILE_THEN_APPEND = 2 }
        public static string[] Names
        {
            get
            {
                return _names;
            }
        }
    }
}
