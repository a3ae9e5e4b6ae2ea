/*
 * Drawing origins: upper-left, center or bottom-center, each in screen or game units.
 */
using Zenmevel.Universal;

    public enum DrawFrom
    {
        UpperLeftScreen,
        CenterScreen,
        UpperLeftGameUnits,
        CenterGameUnits,
        BottomCenterGameUnits,
        BottomCenterScreen
    }
