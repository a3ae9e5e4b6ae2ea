/*
 * Builds one shared record per location type, stored in Lookup by type index, holding localized
 * name and description strings, icons, minimap colour and flags. Initialize runs once: it fills
 * Lookup for each value from None up to but not including Length, then loads the shared static
 * icons. It must run before any MacrogameLocation is created or deserialized, since those index
 * Lookup directly, and it needs Language.Current and Game.Instance ready because the constructor
 * reads localization and loads images.
 */
using System;
using Lidgren.Network;
using ExcelLibrary.SpreadSheet;
using Ionic.Zip;
using UnityEngine;

public class MacrogameLocationTypeData
{
    public const int MINIMUM_DISTANCE_BETWEEN_CONSCIOUSNESS_NODES = 10;
    public const int MINIMUM_DISTANCE_BETWEEN_VORTEX_PYLONS = 10;
    /// <summary>
    /// With the minimum pylon spacing at 10, a pair of pylons between 10 and 13 apart passes both
    /// limits.
    /// </summary>
    public const int MAXIMUM_DISTANCE_BETWEEN_VORTEX_PYLONS_WHERE_CONNECTION_STILL_WORKS = 13;
    public const int MINIMUM_DISTANCE_FROM_ORIGIN_TO_VORTEX_PYLON = 16;

    public MacrogameLocationType Type;
    public string Name;
    public string Description;
    /// <summary>
    /// Null unless the constructor assigns them: DestroyedDescription only for the evil types, and
    /// the two per-kind arrays only for HumanUsableSite.
    /// </summary>
    public string DestroyedDescription = null;
    public string[] NameByHumanUsableSiteType = null;
    public string[] DescriptionByHumanUsableSiteType = null;
    public GameImage NormalIcon;
    public GameImage DestroyedIcon;
    public Color MinimapBlipColor;
    public bool DisplayXOverIconIfNotSecured = false;
    /// <summary>
    /// Defaults to 0; no case in the constructor sets it.
    /// </summary>
    public int ProducesAmountOfCommodityPerStrategyTurn = 0;
    public bool DoesNotAllowNonSecretMissionsToBeSeededInSameRegion = false;

    /// <summary>
    /// Shared images loaded by Initialize; GetAppropriateIcon uses some of them for human sites and
    /// ocean buoys instead of per-type icons.
    /// </summary>
    public static GameImage imgSettlement = null;
    public static GameImage imgWindShelter = null;
    public static GameImage imgWindShelterMission = null;
    public static GameImage imgBossTower = null;
    public static GameImage imgBattlefield = null;
    public static GameImage imgStealthAssassination = null;
    public static GameImage imgNPC = null;
    public static GameImage imgNPCGold = null;
    public static GameImage imgBossGang = null;
    public static GameImage imgLavaEscape = null;
    public static GameImage imgUmbraVortex = null;
    public static GameImage imgSupplyDepotMeteorStorm = null;
    public static GameImage imgFixTheAnachronisms = null;
    public static GameImage imgJourneyToPerfection = null;
    public static GameImage imgScoutEscape = null;
    public static GameImage imgDraconiteDunk = null;
    public static GameImage imgSabotageIcePiratePatrolShip = null;
    public static GameImage imgOceanBuoy = null;

    /// <summary>
    /// Sized by Length so each enum value below it, None included, has a slot.
    /// </summary>
    public static MacrogameLocationTypeData[] Lookup = new MacrogameLocationTypeData[(int)MacrogameLocationType.Length];

    /// <summary>
    /// Guards Initialize so repeat calls do not rebuild Lookup or reload images.
    /// </summary>
    private static bool HasInitialized = false;
    public static void Initialize()
    {
        if (HasInitialized)
            return;
        HasInitialized = true;

        // Includes None and the deprecated types, whose records load nothing, so no slot below
        // Length stays null after this loop.
        for (MacrogameLocationType type = MacrogameLocationType.None; type < MacrogameLocationType.Length; type++)
            Lookup[(int)type] = new MacrogameLocationTypeData(type);

        // Folder prefix shared by every static icon path; each image is loaded with the same size,
        // compression and wrap arguments.
        string originalFileLookup = "MacrogameLocationIcons/";

        imgSettlement = Game.Instance.LoadImage(originalFileLookup + "Settlement", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgWindShelter = Game.Instance.LoadImage(originalFileLookup + "WindShelter", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgWindShelterMission = Game.Instance.LoadImage(originalFileLookup + "WindShelterMission", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgBossTower = Game.Instance.LoadImage(originalFileLookup + "BossTower", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgBattlefield = Game.Instance.LoadImage(originalFileLookup + "Battlefield", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgNPC = Game.Instance.LoadImage(originalFileLookup + "NPC", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgNPCGold = Game.Instance.LoadImage(originalFileLookup + "NPCGold", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgStealthAssassination = Game.Instance.LoadImage(originalFileLookup + "StealthAssassination", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgBossGang = Game.Instance.LoadImage(originalFileLookup + "BossGang", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgLavaEscape = Game.Instance.LoadImage(originalFileLookup + "LavaEscape", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgUmbraVortex = Game.Instance.LoadImage(originalFileLookup + "UmbraVortex", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgSupplyDepotMeteorStorm = Game.Instance.LoadImage(originalFileLookup + "SupplyDepotMeteorStorm", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgFixTheAnachronisms = Game.Instance.LoadImage(originalFileLookup + "FixTheAnachronisms", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgJourneyToPerfection = Game.Instance.LoadImage(originalFileLookup + "JourneyToPerfection", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgScoutEscape = Game.Instance.LoadImage(originalFileLookup + "JourneyToPerfection", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgDraconiteDunk = Game.Instance.LoadImage(originalFileLookup + "JourneyToPerfection", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgSabotageIcePiratePatrolShip = Game.Instance.LoadImage(originalFileLookup + "JourneyToPerfection", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        imgOceanBuoy = Game.Instance.LoadImage(originalFileLookup + "OceanBuoy", 16, CompressionType.None, TextureWrapMode.Clamp, false);
    }
    /// <summary>
    /// The switch picks per-type settings, then keys are built from the enum name. For example,
    /// EvilOutpost reads MacrogameLocationType_Name_EvilOutpost, the matching Description and
    /// DestroyedDescription keys, and loads MacrogameLocationIcons/EvilOutpost_Normal and
    /// EvilOutpost_Destroyed. Any enum value without a case throws, so each new type needs a case
    /// here.
    /// </summary>
    public MacrogameLocationTypeData(MacrogameLocationType Type)
    {
        this.Type = Type;

        bool needsName = true;
        bool needsDescription = true;
        bool needsDestroyedDescription = false;
        bool needsIcons = true;
        switch (this.Type)
        {
            case MacrogameLocationType.None:
            case MacrogameLocationType.DeprecatedDoNotRemove_RareCommodityDungeon:
            case MacrogameLocationType.DeprecatedDoNotRemove_ConsciousnessNode:
            // These placeholder values get no name, description or icons.
            case MacrogameLocationType.Length:
                needsName = false;
                needsDescription = false;
                needsIcons = false;
                break;

            case MacrogameLocationType.EvilOutpost:
            case MacrogameLocationType.EvilOverlord:
                this.MinimapBlipColor = ColorMath.Red;
                needsDestroyedDescription = true;
                break;

            case MacrogameLocationType.HumanUsableSite:
                this.MinimapBlipColor = ColorMath.Green;
                // Human sites take their descriptions from the per-kind tables, but Name is still
                // loaded for the type.
                needsDescription = false;
                NameByHumanUsableSiteType = new string[(int)HumanSiteType.Length];
                DescriptionByHumanUsableSiteType = new string[(int)HumanSiteType.Length];
                // Kinds ordered before WindShelter keep null entries in both tables.
                for (HumanSiteType hType = HumanSiteType.WindShelter; hType < HumanSiteType.Length; hType++)
                {
                    NameByHumanUsableSiteType[(int)hType] = Language.Current.GetValue("HumanUsableSiteType_Name_" + hType.ToString());
                    DescriptionByHumanUsableSiteType[(int)hType] = Language.Current.GetValue("HumanUsableSiteType_Description_" + hType.ToString());
                }
                break;

            case MacrogameLocationType.VortexPylon:
                this.MinimapBlipColor = ColorMath.Purple;
                DoesNotAllowNonSecretMissionsToBeSeededInSameRegion = true;
                break;

            case MacrogameLocationType.OceanBuoy:
                this.MinimapBlipColor = ColorMath.Blue;
                break;

            default:
                throw new Exception("MacrogameLocationTypeData.ctor: no switch case defined for MacrogameLocationType '" + this.Type.ToString() + "'!");
        }

        if (needsName)
            this.Name = Language.Current.GetValue("MacrogameLocationType_Name_" + this.Type.ToString());
        if (needsDescription)
            this.Description = Language.Current.GetValue("MacrogameLocationType_Description_" + this.Type.ToString());
        if (needsDestroyedDescription)
            this.DestroyedDescription = Language.Current.GetValue("MacrogameLocationType_DestroyedDescription_" + this.Type.ToString());

        if (needsIcons)
        {
            // Per-type icons load even when a type has no destroyed art in use; GetAppropriateIcon
            // decides which one to show.
            string rootImageFileLookup = "MacrogameLocationIcons/" + this.Type.ToString() + "_";
            this.NormalIcon = Game.Instance.LoadImage(rootImageFileLookup + "Normal", 16, CompressionType.None, TextureWrapMode.Clamp, false);
            this.DestroyedIcon = Game.Instance.LoadImage(rootImageFileLookup + "Destroyed", 16, CompressionType.None, TextureWrapMode.Clamp, false);
        }
    }
}
