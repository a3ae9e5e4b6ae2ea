/// <summary>
/// Monster behaviour modes, numbered implicitly from None = 0 to PursuingClosestHostileOnly = 17,
/// with no Length member.
/// </summary>
public enum MonsterAIType
{
    None,
    Pursuing,
    NonPursuing,
    UnchangingDirection,
    NonMovementSetting,
    UnchangingDirectionWithOnGroundNonAttacker,
    NPCGeneral,
    PursuingOrStationaryNonAttacker,
    LinearFlying,
    LinearFlyingDiving,
    PathingFlying,
    StaysNearCreator,
    ChangeForm,
    AllyBattleMinion,
    EnemyBattleMinion,
    NPCPathingFollower,
    NonPursuingFiresAtSkyboundEnemiesOnly,
    PursuingClosestHostileOnly,
}
