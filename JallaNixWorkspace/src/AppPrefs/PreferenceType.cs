/*
 * Declares the preference kinds, with INVALID after the one real entry.
 */
namespace JallaNix.Workspace.AppPrefs
{
    /**
     * Allowed types
     */
    public enum PreferenceType
    {
        SHOW_TEMP_GAGE,
        INVALID
    }

}
