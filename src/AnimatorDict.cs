/*
 * None comes first, then nine d-prefixed members; unlike most enums here, it has no Length member.
 */
using Zenmevel.Universal;

    public enum AnimatorDict
    {
        None,
         d32,
         d64,
         d128,
         d256,
         d512,
         d1024,
         d512_1PerRow,
         d1024_1PerRow,
         d1024_2PerRow

    }
