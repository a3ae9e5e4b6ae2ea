/// <summary>
/// Sort keys for host advertisements, from None (0) to Length (7).
/// </summary>
public enum HostAdvertisementSortOption
{
    None,
    ServerName,
    NumberOfConnectedPlayers,
    NumberOfPlayerAccounts,
    NumberOfContinents,
    NumberOfUnlocks,
    GameVersion,
    Length,
}
