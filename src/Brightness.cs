/*
 * Fog takes value 0, so it is the default Brightness rather than None.
 */
using Zenmevel.Universal;

    public enum Brightness
    {
        Fog,
        None
    }
