/// <summary>
/// Kinds of non-playable NPC, with None as the zero default.
/// </summary>
public enum NonPlayableNPCType
{
    None,
    Full,
    LocalChunkOnly,
    WordlessAlly
}
