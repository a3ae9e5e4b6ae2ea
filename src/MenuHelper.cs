/// <summary>
/// Declares music tracks and mystery categories; each enum ends in a Length member whose implicit
/// value counts the members before it, and its zero default is None or AllMysteries.
/// </summary>
public enum MusicType
{
    None,
    TitleTheme,
    Cave,
    DarkSnowfields,
    Desert,
    Lava,
    SnowyWoodlands,
    Suburbs,
    UrbanMix,
    UrbanMix2,
    Wilderness,
    WorldMap,
    TheDeep,
    HighTechnology,
    OverlordBattle,
    InteriorQuiet,
    InteriorQuietMenacing,
    InsideIceAgeBuilding,
    InsideRuralBuilding,
    Labyrinth,
    ChinaTheme,
    DeepForestDecidious,
    DeepForestEvergreen,
    OutdoorCityTheme,
    OverlordLairTheme1,
    OverlordLairTheme2,
    OverlordBossBattle,
    LieutenantBattleTheme,
    SettlementTheme,
    Ocean,
    IntroMission,
    UndergroundBossBattle,
    ShipSailingTheme,
    WindAndMusic,
    DesertAmbientTrack,
    LavaAmbientTrack,
    SwampAmbientTrack,
    BattlefieldTheme,
    EasyRockTheme,
    UndergroundTheme,
    /// <summary>
    /// Length is 40 here because None is 0 and UndergroundTheme is 39; new tracks must go above it
    /// to stay inside that count.
    /// </summary>
    Length

}
public enum MysteryType
{
    AllMysteries,
    Glyphs,
    WindBasics,
    /// <summary>
    /// Length is 3: AllMysteries is 0, Glyphs 1 and WindBasics 2.
    /// </summary>
    Length
}
