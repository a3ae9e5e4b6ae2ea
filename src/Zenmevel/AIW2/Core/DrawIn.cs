using Zenmevel.Universal;

namespace Zenmevel.AIW2.Core
{
    public enum DrawIn
    {
        /// <summary>
        /// ScreenUnits is 0, the default unit.
        /// </summary>
        ScreenUnits,
        GameUnits
    }
}
