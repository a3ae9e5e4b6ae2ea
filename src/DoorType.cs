/*
 * Door kinds, with None at 0 and WorldMapExit at 4; there is no Length member.
 */
using Zenmevel.Universal;

    public enum DoorType
    {
        None,
        InterDungeon,
        IntraDungeon,
        SideLink,
        WorldMapExit
    }
