/*
 * Identifies each settlement structure by a fixed integer. Every member except Length has an
 * explicit value, so reordering members does not renumber them. Values 1 through 18 stay reserved
 * under Deprecated_DoNotRemove names, which is why structures in use begin at 19.
 */
using Zenmevel.Universal;

    public enum CityStructureType
    {
        None = 0,
        Deprecated_DoNotRemove_House = 1, //this is deprecated and no longer in use, but exists to make sure that I don't name any structures something that was removed, breaking existing saves
        Deprecated_DoNotRemove_Farm = 2,
        Deprecated_DoNotRemove_WoodcuttersGuild = 3,
        Deprecated_DoNotRemove_LumberMill = 4,
        Deprecated_DoNotRemove_Tree = 5,
        Deprecated_DoNotRemove_Grave = 6,
        Deprecated_DoNotRemove_Library = 7,
        Deprecated_DoNotRemove_Warehouse = 8,
        Deprecated_DoNotRemove_Well = 9,
        Deprecated_DoNotRemove_HouseII = 10,
        Deprecated_DoNotRemove_HouseIII = 11,
        Deprecated_DoNotRemove_HouseIV = 12,
        Deprecated_DoNotRemove_HouseV = 13,
        Deprecated_DoNotRemove_GravePlot = 14,
        Deprecated_DoNotRemove_QuarriersGuild = 15,
        Deprecated_DoNotRemove_StonecuttingShop = 16,
        Deprecated_DoNotRemove_FurnitureShop = 17,
        Deprecated_DoNotRemove_Boulder = 18,

        /// <summary>
        /// First structure in use. A new structure should take the next free number after 55 and go
        /// before Length, so that Length stays one past the highest value.
        /// </summary>
        ApothekinesisTower = 19,
        AquaurgistsWell = 20,
        CenterForTechnozoologicalism = 21,
        ForgicalArtsWorkshop = 22,
        LumbermancyFocalStation = 23,
        StonebinderTriTower = 24,
        ResidentialAndStorageTower = 25,
        BankingSkyscraper = 26,
        DecorativeLighthouse = 27,
        TownBell = 28,
        AncientGate = 29,
        CityHall = 30,
        Telescope = 31,
        UnfinishedBridge = 32,
        SmallPagoda = 33,
        Chateau = 34,
        AcidWaterDerrick = 35,
        MedievalStyleRaisedPersonalLodgings = 36,
        TimeOfMagicStylePersonalLodgings = 37,
        LargePagoda = 38,
        DesertGate = 39,
        SkelebotWatchtower = 40,
        ContemporaryOffices = 41,
        CoastalCafe = 42,
        Castle = 43,
        TimeOfMagicFocalTower = 44,
        AbandonedSkelebotFactory = 45,
        SkyscraperWalledGarden = 46,
        AncientDesertTower = 47,
        ContemporaryWatchtower = 48,
        ContemporaryWarehouseWatchtowerCombo = 49,
        MedievalBellTower = 50,
        AncientMausoleum = 51,
        StratosphericCitadel = 52,
        GroundedSchooner = 53,
        AncientWoodScaffold = 54,
        GroundedShip = 55,


        /// <summary>
        /// Length is implicit, so it equals the previous value plus one: 55 + 1 = 56. That also
        /// counts values 0 through 55, deprecated ones included.
        /// </summary>
        Length
    }
