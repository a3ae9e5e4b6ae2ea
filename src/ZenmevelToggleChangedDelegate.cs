/*
 * Callback given a toggle's new value, returning a bool.
 */
using Zenmevel.Universal;

    public delegate bool ZenmevelToggleChangedDelegate( bool NewValue );
