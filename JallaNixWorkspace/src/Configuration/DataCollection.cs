/*
 * Maps the two data-collection choices between their display names and the Type enum. fromString
 * accepts either a display name or an enum name, and Names hands out the shared static array
 * itself rather than a copy.
 */
using System;

namespace JallaNix.Workspace.Configuration
{
    public class DataCollection
    {
        private static String[] _names = {"All data", "New data"};
        public enum Type { ALL_DATA = 0, NEW_DATA = 1 }
        public static string[] Names
        {
            get
            {
                return _names;
            }
        }

        public static Type fromString(String value)
        {
            // Any other input falls back to ALL_DATA, including null, a different case such as
            // "new data" or an empty string.
            Type answer = Type.ALL_DATA;
            switch (value)
            {
                case "All data":
                case "ALL_DATA":
                    answer = Type.ALL_DATA;
                    break;
                case "New data":
                case "NEW_DATA":
                    answer = Type.NEW_DATA;
                    break;
            }
            return answer;
        }
    }
}
