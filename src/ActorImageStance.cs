/*
 * Six actor image stances numbered 0 to 5, with Length equal to 6.
 */
using Zenmevel.Universal;

    public enum ActorImageStance
    {
        Standing = 0,
        Moving = 1,
        Hit = 2,
        Magic = 3,
        Jump = 4,
        Fall = 5,
        Length = 6
    }
