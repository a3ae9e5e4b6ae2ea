/*
 * Five bit flags that OR together into one value; None means no bits set.
 */
using System;

[Flags]
public enum AbilityUseResultField {
    None = 0,

    SpawnedAVengefulGhost = 1 << 0,
    RewardTierOrbType = 1 << 1,
    NewSuperRegions = 1 << 2,
    UnlockMissionWonIncrements = 1 << 3,
    UnlockMonsterKilledIncrements = 1 << 4
}
