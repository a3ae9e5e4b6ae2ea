/*
 * Two horizontal facings: East is 0, West is 1, and Length equals 2, their count.
 */
using Zenmevel.Universal;

    public enum ActorFacingDirection
    {
        East = 0,
        West = 1,
        Length = 2
    }
