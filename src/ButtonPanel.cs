/*
 * Button panel placement: Center, Top or Bottom, with None at 0 as default.
 */
using Zenmevel.Universal;

    public enum ButtonPanel
    {
        None,
        Center,
        Top,
        Bottom
    }
