/// <summary>
/// Entity kinds a generation request can ask for; HearthGuardianStone is 0.
/// </summary>
public enum MacrogameRequestForEntityGenerationType {
    HearthGuardianStone,
    NonHearthGuardianStone,
    FriendlyNPC
}
