using Zenmevel.Universal;

namespace Zenmevel.AIW2.Core
{
    public enum DrawFrom
    {
        /// <summary>
        /// UpperLeftScreen is 0, the default origin.
        /// </summary>
        UpperLeftScreen,
        CenterScreen,
        UpperLeftGameUnits,
        CenterGameUnits,
        BottomCenterGameUnits,
        BottomCenterScreen
    }
}
