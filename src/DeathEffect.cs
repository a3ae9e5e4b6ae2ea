/*
 * Shrink, at 0, is the default; the other effect is DieImmediately.
 */
using Zenmevel.Universal;

    public enum DeathEffect
    {
        Shrink,
        DieImmediately
    }
