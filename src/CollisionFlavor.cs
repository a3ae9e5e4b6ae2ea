/*
 * Regular is 0 and so the default; the other flavor is EitherPartyIsASpell.
 */
using Zenmevel.Universal;

    public enum CollisionFlavor
    {
        Regular,
        EitherPartyIsASpell
    }
