/*
 * Ally size classes: None is 0, Normal is 1 and Large is 2.
 */
using Zenmevel.Universal;

    public enum AllyScale
    {
        None = 0,
        Normal = 1,
        Large = 2
    }
