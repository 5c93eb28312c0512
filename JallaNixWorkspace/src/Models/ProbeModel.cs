using System;

namespace JallaNix.Workspace.Models
{
    public class ProbeModel
    {
        // on update add type to the private array _typeNames
        public static string[] TypeNames { get { return _typeNames; } }

        private static string[] _typeNames = new string[] { "Analog", "Digital", "Compass", "Tiltmeter", "Digital Tiltmeter", "IPI String", "Invalid" };
        
        private ProbeType _type = ProbeType.INVALID;
        // a private consutructor to only allow static creation
        private ProbeModel(ProbeType type)
        {
            _type = type;
        }

        /// <summary>
        /// NOTE ProbeType ORDER MUST MATCH THE _typeNames ARRAY
        /// </summary>
        
        public static ProbeType GetType(String typeName)
        {
            // Stops one short of the end so "Invalid" cannot match; the match is exact and
            // case-sensitive.
            for (int i = 0; i < TypeNames.Length - 1; i++)
            { /* note INVALID is excluded */
                if (
                     TypeNames[i] == typeName
                  )
                    return (ProbeType)i;
            }
            return ProbeType.INVALID;
        }
    }
}
