/*
 * Eleven anchor positions, with Center as the default at 0; Length equals 11.
 */
using Zenmevel.Universal;

    public enum AnchorLocation
    {
        Center,

        Left,
        Right,
        Up,
        Down, 

        UpLeft,
        UpRight,
        DownLeft,
        DownRight,

        CenterLeft,
        CenterRight,

        Length
    }
