/*
 * Mouse button of a click; Unrecognized, at 0, is the default.
 */
using Zenmevel.Universal;

    public enum ClickType
    {
        Unrecognized,
        Left,
        Right,
        Middle
    }
