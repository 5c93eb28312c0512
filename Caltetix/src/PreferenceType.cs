/*
 * Preference identifiers with explicit integer values, with INVALID equal to 1.
 */
namespace Caltetix {
    public enum PreferenceType : int {
        SHOW_TEMP_GAGE = 0,

        INVALID = 1,
            
    }
}
