/*
 * Three input modes numbered 0 to 2, with no Length member.
 */
using Zenmevel.Universal;

    public enum ControlMode
    {
        KeyboardAndMouseAction=0,
        KeyboardAction=1,
        GamepadAction=2,
    }
