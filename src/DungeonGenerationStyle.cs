    /// <summary>
    /// Values are implicit, so new styles go above Length and existing ones must not be reordered.
    /// </summary>
    public enum DungeonGenerationStyle
    {
        /// <summary>
        /// None is 0, meaning no generation style.
        /// </summary>
        None,
        StandardGroundLevelFromLeft,
        StandardGroundLevelFromRight,
        TestGroundLevel,
        UndergroundHeavyBranching,
        UndergroundMostlyLinear,
        InteriorGeneralPublicBuilding,
        InteriorOfficeBuilding,
        InteriorApartments,
        InteriorHome,
        InteriorLargeInn,
        InteriorSmallSingleRoomOutbuilding,
        InteriorBossTower,
        InteriorGeneralEvilBuilding,
        InteriorGeneralPublicMaze,
        InteriorEvilLieutenantMazeWithMultipleWings,
        InteriorEvilOverlordMazeWithMultipleWings,
        OriginRegionGroundLevelFromRight,
        IceAgeBridgeHouseTutorialA,
        UndergroundTutorialA,
        /// <summary>
        /// Mission ground-level layouts usually start from the left.
        /// </summary>
        BossTowerMission_GroundLevel, //usually starts from the left
        MutualBaseAttackBattlegroundMission_GroundLevel, //usually starts from the left
        BuildWindShelterMission_GroundLevel, //usually starts from the left
        InteriorNPCRescueMission,
        InteriorStealthAssassinationMission,
        UndergroundStealthAssassinationMission,
        UndergroundNPCRescueMission,
        InteriorBossGangMission,
        UndergroundBossGangMission,
        InteriorLavaEscapeMission,
        UndergroundLavaEscapeMission,
        /// <summary>
        /// This layout needs the surface to be set up to spawn the robots.
        /// </summary>
        UndergroundUmbraVortexMission, //requires surface to be set up to spawn the robots
        /// <summary>
        /// Works with either the left or the right starting side.
        /// </summary>
        SupplyDepotMeteorStormMission_GroundLevel, //can use either facing from left or right
        InteriorFixTheAnachronismsMission,
        UndergroundFixTheAnachronismsMission,
        JourneyToPerfection_GroundLevel,
        InteriorJourneyToPerfection,
        UndergroundJourneyToPerfection,
        ScoutEscape_GroundLevel,
        InteriorScoutEscape,
        UndergroundScoutEscape,
        DraconiteDunk_GroundLevel, //usually starts from the left
        InteriorDraconiteDunk,
        UndergroundDraconiteDunk,
        /// <summary>
        /// Used when a player goes through a warp gate back to the main planet.
        /// </summary>
        WarpGateInterior, //this is for when a player goes through a warp gate back to the main planet
        /// <summary>
        /// Count of the generation styles.
        /// </summary>
        Length
    }
