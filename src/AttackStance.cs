/*
 * Attack allegiances valued 0 to 4, with None as the default at 0.
 */
using Zenmevel.Universal;

    public enum AttackStance
    {
        None = 0,
        IAmOnTheMonsterTeam = 1,
        IAmOnThePlayerTeam = 2,
        HatesEveryone = 3,
        LovesEveryone = 4
    }
