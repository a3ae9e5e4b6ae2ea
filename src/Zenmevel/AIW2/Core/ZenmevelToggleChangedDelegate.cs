using Zenmevel.Universal;

namespace Zenmevel.AIW2.Core
{
    /// <summary>
    /// Receives the new toggle value; the bool result reports acceptance.
    /// </summary>
    public delegate bool ZenmevelToggleChangedDelegate( bool NewValue );
}
