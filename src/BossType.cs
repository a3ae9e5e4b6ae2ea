/*
 * Boss categories, with None first at 0; there is no Length member.
 */
using Zenmevel.Universal;

    public enum BossType
    {
        None,
        MicroBoss, //BC microbosses
        Miniboss,
        Lieutenant,
        Overlord,
        MinibossThatActsLikeMicroBoss //joker behemoth/lintel
    }
