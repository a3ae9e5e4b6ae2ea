/*
 * One clue from a mystery file, holding its batch, position and text, plus a per-world found flag
 * that ClearWorldData resets.
 */
using UnityEngine;

public class MysteryEntry
{
    public int BatchNumber;
    public MysteryType MysteryType;
    
    //the index within its own type of mystery. The nth glyph or whatever
    public int Index;
    
    public string Name;
    public string BaseDetails;

    public bool World_HasThisClueBeenFound = false;

    public MysteryEntry(MysteryType MysteryType)
    {
        this.MysteryType = MysteryType;
    }

    public void ClearWorldData()
    {
        this.World_HasThisClueBeenFound = false;
    }

    /// <summary>
    /// For Glyphs and WindBasics, each [SETTLE] token in the text is replaced by the given
    /// settlement name; other types return the text as stored.
    /// </summary>
    public string GetAdjustedDetails(string NameOfWorldsFirstSettlement)
    {
        switch (this.MysteryType)
        {
            case MysteryType.Glyphs:
            case MysteryType.WindBasics:
                return this.BaseDetails.Replace("[SETTLE]", NameOfWorldsFirstSettlement);
            default:
                return this.BaseDetails;
        }
    }
}
