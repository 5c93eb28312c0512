/*
 * Maps model code strings to an integer parse parameter through one static table.
 */
using System.Collections.Generic;

namespace BelveLio.utils
{
    class RawParseParameters {
        /// <summary>
        /// Keys match only as exact strings; "3330" maps to 3, and every other listed code maps to
        /// 2.
        /// </summary>
        internal static Dictionary<string, int> ModelParameters = new Dictionary<string, int>
                {{"3111", 2}, {"4600", 2}, {"5200", 2}, {"3500", 2}, {"3300", 2}, {"3182", 2}, {"3281", 2}, {"3325", 2}, {"4911", 2}, {"6040", 2}, {"3191", 2}, {"3002", 2}, {"3330", 3}, {"4200", 2}, {"3120", 2}, {"3112", 2}, {"4100", 2}, {"3280", 2}, {"3170", 2}, {"3221", 2}, {"3351", 2}, {"5000", 2}};

	}
}
