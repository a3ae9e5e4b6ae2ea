/*
 * Units for drawing: ScreenUnits, the default at 0, or GameUnits.
 */
using Zenmevel.Universal;

    public enum DrawIn
    {
        ScreenUnits,
        GameUnits
    }
