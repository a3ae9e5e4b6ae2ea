/*
 * Finishes setting up a chunk after its data has been read from disk or received over the network,
 * and writes a chunk back out to a serialization buffer. PerformChunkLoadInitialization first
 * checks the chunk against its region's metadata. It then rebuilds data that is never serialized,
 * using one Mersenne Twister seeded from the chunk's stored seed. When this process is the primary
 * macrogame simulator, it also places NPCs, tactical units, bosses, a fallback mission entrance
 * and environmental threats. NeedToPerformChunkLoadInitialization gates that method and is cleared
 * once it finishes, so later calls return early. PreloadChunkImages warms images on non-server
 * processes, including the threat list that initialization fills. SerializeTo writes numbered
 * sections in a fixed order that a reader has to follow exactly.
 */
using System;
using Zenmevel.Universal;
using UnityEngine;

public partial class Chunk
{
    /// <summary>
    /// Brings a loaded chunk into a usable state. When IsFromTheNetwork is false, the chunk came
    /// from local storage: only then does LoadedChunkVersion reach UpgradeOldChunk, and only then
    /// are secret-mission doors checked. The invalid-chunk path also clears the initialization
    /// flag, so an invalid chunk is not processed again on a later call.
    /// </summary>
    public void PerformChunkLoadInitialization( bool IsFromTheNetwork, int LoadedChunkVersion )
    {
        // This check runs before the initialization gate, so the assertion fires even on repeat
        // calls for a chunk already marked for dumping.
        if ( this.ShouldBeDumpedFromMemory )
            ZenmevelDebugging.ProcessAssertionFailure( "PerformChunkLoadInitialization: this's ShouldBeDumpedFromMemory flag is set!" );

        // Repeat calls stop here because the flag is cleared near the end of a successful run.
        if ( !this.NeedToPerformChunkLoadInitialization )
            return;

        // A chunk counts as invalid when it has no region or the region holds no metadata for its
        // ChunkPrimaryKeyID. Metadata is assigned here and is used without null checks further
        // down, so this validation has to stay ahead of every later step.
        if ( this.Region == null )
            this.IsChunkIsInvalid = true;
        else
        {
            this.Metadata = this.Region.FindMetadataForChunkID( this.ChunkPrimaryKeyID );
            if ( this.Metadata == null )
                this.IsChunkIsInvalid = true;
        }

        // On an invalid chunk, none of the tile or entity setup below runs. Clients show a
        // localized warning and move the player out, the server does nothing, and both clear the
        // flag and return.
        if ( this.IsChunkIsInvalid )
        {
            //Just send the player back to the worldmap if this is somehow invalid
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            {
                //DO NOTHING on the server

                //Server cannot open the game UI, as it does not have a UI
                //Similarly, player is never in here
            }
            else
            {
                ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue("InvalidChunk"), ColorMath.LightRed );
                // Requests the exit-to-world-map transition for whatever entity the local account
                // currently controls, passing fixed values for the remaining arguments.
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseChunkTransitionAbility( AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, true );
            }

            this.NeedToPerformChunkLoadInitialization = false;
            return;
        }

        // This local is read only once, when
        // LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted is updated after the spawn-timer
        // check; every other step reads World.Instance directly.
        World world = World.Instance;


        if ( !IsFromTheNetwork )
        {
            //Only do this if this chunk has been already completely loaded and fully set up previously - so, not just if this was loaded from the network
            this.UpgradeOldChunk( LoadedChunkVersion );
        }

        // For each tile holding at least one entity whose type ClearsAnyTopSolidTilesBehindSelf,
        // every non-null top-solid-only layer is drilled out. This runs before the non-serialized
        // construction below, so layers drilled here never get constructed. A tile with two
        // clearing entities runs the layer pass once per clearing entity.
        if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
        {
            //Need to handle all of the top-solid-layer nonsense
            if ( this.Tiles != null )
            {
                for ( int Y = 0; Y < this.CurrentHeightInTiles; Y++ )
                {
                    for ( int X = 0; X < this.CurrentWidthInTiles; X++ )
                    {
                        // Tiles are indexed row first, as Tiles[Y][X], with Y below
                        // CurrentHeightInTiles and X below CurrentWidthInTiles; every grid walk in
                        // this partial class uses that order.
                        Tile Tile = this.Tiles[Y][X];
                        if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile == null ||
                            Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count == 0 )
                            continue; //no need to do anything if there is no obscurer here

                        for ( int i = 0; i < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++ )
                        {
                            if ( !Tile.GameEntitiesWithCollisionFootprintOnThisTile[i].TypeData.ClearsAnyTopSolidTilesBehindSelf )
                                continue;

                            //OK, if we make it here it does need to be worked on
                            for ( int j = 0; j < Tile.LayersThatCanIncludeNulls.Length; j++ )
                            {
                                TileLayer Layer = Tile.LayersThatCanIncludeNulls[j];
                                if ( Layer == null )
                                    continue;

                                if ( Layer.TypeData.CollisionProfile.IsTopSolidOnly )
                                    Tile.DrillOutLayer( Layer );
                            } //end of loop for layers
                        } //end of loop for the ones that can clear the layers
                    } //end of X loop
                } //end of Y loop
            } //end of tiles != null
        } //end of handling this flag for tiles note

        // These three passes run in this order on every process, and all of them finish before any
        // layer or entity builds its non-serialized data from the generator below.
        this.ProcedurallyFinalizeChunkBasedOnPlatformingDifficulty(); //to be placed _above_ the nonserialized construction, as that's important for needing to be in place BEFORE... only relevant if we got this off the network, but still just better!
        this.CombineCrossTileLayersFromUpperLeft();
        this.HandleAllTileNonSerializedLinking();
        // One generator, seeded from RandomSeedForGeneratingNonSerializedStuff, is shared by tile
        // layers, entities, decorations and lava animators, and its values are drawn one after
        // another. Reordering these loops, or adding a draw to any of them, changes the values
        // every later consumer gets from the same seed. Decorations and lava draw only on
        // non-server processes, after the tile and entity draws.
        MersenneTwister Twist = new MersenneTwister(this.RandomSeedForGeneratingNonSerializedStuff);
        if ( this.Tiles != null )
        {
            for ( int Y = 0; Y < this.CurrentHeightInTiles; Y++ )
            {
                for ( int X = 0; X < this.CurrentWidthInTiles; X++ )
                {
                    Tile Tile = this.Tiles[Y][X];
                    for ( int i = 0; i < Tile.LayersThatCanIncludeNulls.Length; i++)
                    {
                        TileLayer Layer = Tile.LayersThatCanIncludeNulls[i];
                        if ( Layer == null )
                            continue;

                        // Each layer receives the whole tile grid and its dimensions, so its
                        // construction can look beyond its own tile.
                        Layer.ConstructNonSerializedData( Twist, this.Tiles, this.CurrentWidthInTiles, this.CurrentHeightInTiles );

                        // This method only ever sets the base minimap flags to true, so a tile
                        // counts as blocked or shaded when any one of its layers does.
                        if ( Layer.TypeData.CountsAsBlockedOnMinimap )
                            Tile.BaseCountsAsBlockedOnMinimap = true;
                        if ( Layer.TypeData.CountsAsLightShadingOnMinimap )
                            Tile.BaseCountsAsLightShadingOnMinimap = true;
                    }

                    // Every tile starts without the lighting model, and
                    // AutodetectTilesWithoutLight then runs once over the whole chunk after this
                    // grid pass.
                    Tile.UsesLightingModel = false; //do not use the lighting model unless it's discovered that you need to
                } //X
            } //Y
        }
        MapGenerator.Instance.AutodetectTilesWithoutLight( this );


        // Every structure in the chunk's settlement that has a parallax background image gets that
        // image loaded. Null structures, null type data and structures without an image are
        // skipped.
        MacrogameLocation Settlement = this.GetSettlement();
        if ( Settlement != null && Settlement.CitySubData != null && Settlement.CitySubData.Structures != null )
        {
            for ( int i = 0; i < Settlement.CitySubData.Structures.Count; i++ )
            {
                CityStructure Structure = Settlement.CitySubData.Structures[ i ];
                if ( Structure == null || Structure.TypeData == null || Structure.TypeData.SettlementParallaxBackgroundImage == null )
                    continue;
                Structure.TypeData.SettlementParallaxBackgroundImage.CheckIfNeedsToLoad(); //need to initialize these whether or not the structure actually exists in this
            }
        }

        // Every entity builds its non-serialized data from the shared generator plus the raw seed,
        // then refreshes its spatial partitioning. This runs on the server too.
        for ( int i = 0; i < this.GameEntities.Count; i++ )
        {
            GameEntity Entity = this.GameEntities[ i ];
            Entity.ConstructNonSerializedData( Twist, this.RandomSeedForGeneratingNonSerializedStuff );
            Entity.RefreshSpatialPartitioning();
        }

        // Only processes other than the multiplayer server build decorations, lava animators, the
        // minimap texture and the music, and clear the non-simulated effect lists.
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
        {
            for ( int i = 0; i < this.FloatingDecorationsBackground.Count; i++ )
            {
                FloatingDecoration Decoration = this.FloatingDecorationsBackground[ i ];
                Decoration.ConstructNonSerializedData( Twist );
            } //end of decoration loop
            for ( int i = 0; i < this.FloatingDecorationsForeground.Count; i++ )
            {
                FloatingDecoration Decoration = this.FloatingDecorationsForeground[ i ];
                Decoration.ConstructNonSerializedData( Twist );
            } //end of decoration loop

            if ( this.RisingLavaTileLayerTypeData != null )
            {
                // Each animator list that is non-null supplies one entry chosen by the shared
                // generator. A null list leaves the matching animator field unchanged.
                if ( this.RisingLavaTileLayerTypeData.BaseCenterAnimators != null )
                    this.RisingLavaBaseAnimator = this.RisingLavaTileLayerTypeData.BaseCenterAnimators[ Twist.Next( 0, this.RisingLavaTileLayerTypeData.BaseCenterAnimators.Count ) ];
                if ( this.RisingLavaTileLayerTypeData.OverlayNorthAnimators != null )
                    this.RisingLavaTopAnimator = this.RisingLavaTileLayerTypeData.OverlayNorthAnimators[ Twist.Next( 0, this.RisingLavaTileLayerTypeData.OverlayNorthAnimators.Count ) ];
            }

            this.UpdateMinimapBaseTextureWithCurrentPOIStatus();


            //never in this process for anything really important
            this.NonSimEffectsBetweenParallax1And2.Clear();
            // Non-simulated effects left from any earlier time this chunk was live are dropped on
            // every load.
            this.NonSimEffectsBackground.Clear();
            this.NonSimEffectsPreCentral.Clear();
            this.NonSimEffectsPreForeground.Clear();
            this.SetMusicFromDungeon();
        }
        // Everything in this block changes persistent world state, so it runs only in the process
        // that primarily simulates the macrogame.
        if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
        {
            if ( this.Region != null )
            {
                // On a sunny sky, any weather except SunnyBecomesRainLeft is reset to it and the
                // region is marked for saving so the change persists.
                if ( this.Region.SkyTypeData != null && this.Region.SkyTypeData.Type == SkyType.WarmAreaSunny )
                {
                    // The region is marked for saving only when its weather actually changes, so
                    // reloading a chunk in a region that was already switched does not mark it
                    // again.
                    if ( this.Region.WeatherTypeData.Type != WeatherType.SunnyBecomesRainLeft )
                    {
                        this.Region.WeatherTypeData = WeatherTypeData.Lookup[(int)WeatherType.SunnyBecomesRainLeft];
                        this.Region.MarkRegionAsNeedingToBeSavedToDisk();
                    }
                }
            }
            
            //Load in all NPCs that are identified as belonging here
            for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
            {
                // This first pass handles only descriptors for this chunk whose location type is
                // InChunk. Migrating NPCs are placed by the separate pass that follows, after the
                // in-chunk NPCs have their positions.
                NPCStateDescriptor Descriptor = World.Instance.NPCStateDescriptors[ i ];
                if ( Descriptor.ChunkID != this.ChunkPrimaryKeyID )
                    continue;

                // In-chunk NPCs are skipped while a player controls them or while they belong to a
                // tactical unit; the rest are attached to this chunk and positioned.
                if (Descriptor.LocationType == NPCLocationType.InChunk )
                {
                    //NOTE: Do not re-add if it's controlled, which means it's probably in an elevator
                    if ( World.Instance.GetPlayerControllingEntity( Descriptor.Entity ) != null )
                        continue;
                    //NOTE: Do not re-add if it's controlled, which means it's probably in an elevator
                    if (World.Instance.FindTacticalUnitContainingEntity(Descriptor.Entity.PrimaryKeyID) != null )
                        continue;


                    // The entity is attached to this chunk before its location is set, and the
                    // location is resolved against this chunk.
                    Descriptor.Entity.SetCurrentChunk( this, false, false );
                    //handle cases where this was previously an invalid spot, for some reason
                    if ( Descriptor.LocationWithinChunk.X <= 0 )
                        Descriptor.LocationWithinChunk = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                            FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, true, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                    // An X of zero or less is treated as "no usable location". Each search retries
                    // with a looser setting: first with the boolean true, then false, then
                    // Override.ForceAbsolutelyAnywhere, each passed 1000. Suppose the stored X is
                    // 0: the first search runs, and if it returns X of -1 the second runs.
                    // SetCurrentLocation is called with whatever value remains after the third
                    // search.
                    if ( Descriptor.LocationWithinChunk.X <= 0 )
                        Descriptor.LocationWithinChunk = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                            FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                    if ( Descriptor.LocationWithinChunk.X <= 0 )
                        Descriptor.LocationWithinChunk = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                            FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom );
                    // The position found is also written back into the descriptor, so the next
                    // load starts from it instead of searching again.
                    Descriptor.Entity.SetCurrentLocation( Descriptor.LocationWithinChunk, CollisionType.WithActor, false );
                    Descriptor.Entity.RefreshSpatialPartitioning();
                }
                //else - leave it wherever it is, such as out in space
            }
            for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
            {
                NPCStateDescriptor Descriptor = World.Instance.NPCStateDescriptors[ i ];
                if ( Descriptor.ChunkID != this.ChunkPrimaryKeyID )
                    continue;

                // Migrating NPCs ignore any stored position and always search for a new one with
                // the same three-step fallback. If all three searches fail, the descriptor is left
                // untouched and stays pending for a later load.
                if ( Descriptor.LocationType == NPCLocationType.WillMigrateToChunkOnNextLoad )
                {
                    //NOTE: Do not re-add if it's controlled, which means it's probably in an elevator
                    if ( World.Instance.GetPlayerControllingEntity( Descriptor.Entity ) != null )
                        continue;

                    ZenmevelPoint NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, true, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                    if ( NewLocation.X <= 0 )
                        NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                            FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                    if ( NewLocation.X <= 0 )
                        NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                            FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom );
                    if ( NewLocation.X <= 0 )
                        continue;
                    // After placement the entity is brought to full stamina and has its harmful
                    // conditions cleared.
                    Descriptor.PlaceInChunk( this, NewLocation, false );
                    if ( Descriptor.Entity != null )
                    {
                        //just to be safe
                        Descriptor.Entity.SetStaminaToTrueMax();
                        Descriptor.Entity.RemoveAnyHarmfulConditions();
                    }
                }
            }

            // Ground-level chunks pull in tactical units of this region. Pillaging units come in
            // when the node is an exit chunk. Guarding units come in when the node is the farthest
            // from the world-map exit, but lieutenant and overlord units never arrive this way. A
            // unit that matches either rule is added.
            if ( this.GetIsGroundLevelChunk() )
            {
                bool ShouldSpawnExitPillagers = this.Metadata.DungeonNode.IsExitChunk;
                bool ShouldSpawnWanderers = this.Metadata.DungeonNode.GetIsFarthestFromExitToWorldMap(); ;
                for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ )
                {
                    TacticalUnit Unit = World.Instance.TacticalUnits[i];
                    if ( Unit.RegionID != this.Region.RegionPrimaryKeyID )
                        continue;
                    bool ShouldAdd = false;
                    if ( ShouldSpawnExitPillagers && Unit.WorldStatus == TacticalUnitWorldStatus.Pillaging )
                        ShouldAdd = true;
                    else if ( ShouldSpawnWanderers && Unit.WorldStatus == TacticalUnitWorldStatus.Guarding
                        && !Unit.IsEvilLieutenantUnit && !Unit.IsEvilOverlordUnit )
                        ShouldAdd = true;

                    if ( !ShouldAdd )
                        continue;

                    for ( int j = 0; j < Unit.GameEntityIDs.Count; j++ )
                    {
                        NPCStateDescriptor Descriptor = World.Instance.FindDescriptorForNPC( Unit.GameEntityIDs[j] );
                        // Entities already present in GameEntitiesByID are skipped one by one, so
                        // reloading the chunk does not duplicate a unit's members.
                        if ( this.GameEntitiesByID.ContainsKey( Descriptor.Entity.PrimaryKeyID ) )
                            continue; //already there

                        ZenmevelPoint NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                            FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, true, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                        if ( NewLocation.X <= 0 )
                            NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                        if ( NewLocation.X <= 0 )
                            NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom );
                        // When all three searches fail, only this entity is dropped and reported;
                        // the unit's other members are still tried.
                        if ( NewLocation.X <= 0 )
                        {
                            ZenmevelDebugging.TellTheDeveloper( "Failed to seed " + Descriptor.Entity.TypeData.Type );
                            continue;
                        }

                        Descriptor.PlaceInChunk( this, NewLocation, false );
                    }
                } //end TU loop
            } //end of IsGroundLevelChunk

            // The live and destroyed variants of each boss node seed the same units. Lieutenant
            // nodes take every guarding or pillaging lieutenant unit of this region. Overlord
            // nodes take this region's overlord units and may then add lieutenants from across the
            // continent.
            switch ( this.Metadata.DungeonNode.NodeType )
            {
                case DungeonNodeType.InteriorLieutenantBoss:
                case DungeonNodeType.InteriorLieutenantDestroyedBoss:
                    for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ )
                    {
                        TacticalUnit Unit = World.Instance.TacticalUnits[i];
                        if ( Unit.RegionID != this.Region.RegionPrimaryKeyID )
                            continue;
                        if ( Unit.WorldStatus != TacticalUnitWorldStatus.Guarding && Unit.WorldStatus != TacticalUnitWorldStatus.Pillaging )
                            continue;
                        if ( !Unit.IsEvilLieutenantUnit )
                            continue;

                        for ( int j = 0; j < Unit.GameEntityIDs.Count; j++ )
                        {
                            NPCStateDescriptor Descriptor = World.Instance.FindDescriptorForNPC( Unit.GameEntityIDs[j] );
                            if ( this.GameEntitiesByID.ContainsKey( Descriptor.Entity.PrimaryKeyID ) )
                                continue; //already there

                            ZenmevelPoint NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, true, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                            if ( NewLocation.X <= 0 )
                                NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                    FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                            if ( NewLocation.X <= 0 )
                                NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                    FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom );
                            if ( NewLocation.X <= 0 )
                            {
                                ZenmevelDebugging.TellTheDeveloper( "Failed to seed " + Descriptor.Entity.TypeData.Type );
                                continue;
                            }

                            Descriptor.PlaceInChunk( this, NewLocation, false );
                        }
                    } //end TU loop
                    break;
                case DungeonNodeType.InteriorOverlordBoss:
                case DungeonNodeType.InteriorOverlordDestroyedBoss:
                    // This flag becomes true only when at least one overlord entity is newly
                    // placed. If every overlord member was already present, as on a reload, the
                    // continent-wide lieutenant pass is skipped.
                    bool SeededOverlordUnit = false;
                    for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ )
                    {
                        TacticalUnit Unit = World.Instance.TacticalUnits[i];
                        if ( Unit.RegionID != this.Region.RegionPrimaryKeyID )
                            continue;
                        if ( Unit.WorldStatus != TacticalUnitWorldStatus.Guarding && Unit.WorldStatus != TacticalUnitWorldStatus.Pillaging )
                            continue;
                        if ( Unit.IsEvilOverlordUnit )
                        {

                            for ( int j = 0; j < Unit.GameEntityIDs.Count; j++ )
                            {
                                NPCStateDescriptor Descriptor = World.Instance.FindDescriptorForNPC( Unit.GameEntityIDs[j] );
                                if ( this.GameEntitiesByID.ContainsKey( Descriptor.Entity.PrimaryKeyID ) )
                                    continue; //already there

                                ZenmevelPoint NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                    FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, true, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                                if ( NewLocation.X <= 0 )
                                    NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                                if ( NewLocation.X <= 0 )
                                    NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom );
                                if ( NewLocation.X <= 0 )
                                {
                                    ZenmevelDebugging.TellTheDeveloper( "Failed to seed " + Descriptor.Entity.TypeData.Type );
                                    continue;
                                }

                                Descriptor.PlaceInChunk( this, NewLocation, false );

                                SeededOverlordUnit = true;
                            }

                        }
                    } //end TU loop

                    if ( SeededOverlordUnit )
                    {
                        int SeededLieutenants = 0;
                        //let's see if we can seed some lieutenants from that superregion as well
                        for ( int i = 0; i < World.Instance.TacticalUnits.Count; i++ )
                        {
                            TacticalUnit Unit = World.Instance.TacticalUnits[i];
                            if ( Unit.WorldStatus != TacticalUnitWorldStatus.Guarding && Unit.WorldStatus != TacticalUnitWorldStatus.Pillaging )
                                continue;
                            if ( !Unit.IsEvilLieutenantUnit )
                                continue;

                            // Lieutenants can come from any region on this region's continent,
                            // including this region itself; a unit whose region cannot be found is
                            // skipped.
                            Region UnitRegion = World.Instance.GetRegionByPrimaryKeyID( Unit.RegionID );
                            if ( UnitRegion == null || UnitRegion.SuperRegion.ContinentID != this.Region.SuperRegion.ContinentID )
                                continue;

                            for ( int j = 0; j < Unit.GameEntityIDs.Count; j++ )
                            {
                                NPCStateDescriptor Descriptor = World.Instance.FindDescriptorForNPC( Unit.GameEntityIDs[j] );
                                if ( this.GameEntitiesByID.ContainsKey( Descriptor.Entity.PrimaryKeyID ) )
                                    continue; //already there

                                ZenmevelPoint NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                    FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, true, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                                if ( NewLocation.X <= 0 )
                                    NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.None, Configuration.PermanentRandom );
                                if ( NewLocation.X <= 0 )
                                    NewLocation = this.GetRandomLocationForNewEntityOfType( Descriptor.Entity.TypeData.Type,
                                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 1000, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom );
                                if ( NewLocation.X <= 0 )
                                {
                                    ZenmevelDebugging.TellTheDeveloper( "Failed to seed " + Descriptor.Entity.TypeData.Type );
                                    continue;
                                }

                                Descriptor.PlaceInChunk( this, NewLocation, false );
                                // The counter is checked after each new placement, and the break
                                // leaves only the loop over the current unit's members.
                                SeededLieutenants++;
                                if ( SeededLieutenants > 10 )
                                    break;
                            }
                        } //end TU loop
                    }
                    break;
            }

            // Chunks without standard spawners run the post-creation spawn only when at least 250
            // world seconds have passed since the recorded time, and the time is re-recorded on
            // every load. Suppose 1000 is recorded: a load at 1249 does not spawn and records
            // 1249; a load at 1400 sees 151 seconds and does not spawn either. Chunks with
            // standard spawners respawn their nests on every load.
            if (!this.GetShouldHaveStandardMonsterSpawners(false) )
            {
                if ( World.Instance.WorldSecondForDateTimePurposes - this.LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted >= 250 )
                    DoPostCreationMonsterSpawn(-1, null);
                this.LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted = world.WorldSecondForDateTimePurposes;
            } else
            {
                this.RespawnStandardMonsterNests();
            }

            // Applies to the exit chunk of a ground-level dungeon that has no parent mission
            // (ParentMissionTypeID below zero). Such a chunk needs a static door into a mission
            // area that is not an interior-side entrance.
            if ( this.Metadata.DungeonNode.IsExitChunk && 
                 this.Metadata.DungeonNode.Dungeon.IsGroundLevel &&
                 this.Metadata.DungeonNode.Dungeon.ParentMissionTypeID < 0 )
            {
                bool SpawnAlternative = false;
                for ( int i = 0; i < this.GameEntities.Count; i++ )
                {
                    GameEntity Entity = this.GameEntities[i];
                    if ( Entity.TypeData.Category != GameEntityCategory.StaticObject )
                        continue;
                    if ( !Entity.TypeData.StaticObjectSubData.IsDoorToMissionArea )
                        continue;
                    if ( Entity.TypeData.StaticObjectSubData.IsInteriorSideEntrance )
                        continue;
                    SpawnAlternative = true;
                    break;
                }
                if ( !SpawnAlternative )
                {
                    // When no such door exists, a broken gate is placed at the leftmost or
                    // rightmost available spot, on the world map's side, passing a search value of
                    // 500. If that returns X of zero or less, a broken door is tried with the same
                    // settings. The entity is then added with the last location found, and a null
                    // result is reported through the assertion.
                    GameEntityType EntranceType = GameEntityType.MissionEntranceBrokenGate;
                    SortMethod EntranceFacing = this.Metadata.IsWorldMapOnLeft ? SortMethod.LeftmostAvailable : SortMethod.RightmostAvailable;
                    ZenmevelPoint Location = this.GetRandomLocationForNewEntityOfType( EntranceType,
                        FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, EntranceFacing, Override.None, Configuration.PermanentRandom );
                    if ( Location.X <= 0 )
                    {
                        EntranceType = GameEntityType.MissionEntranceBrokenDoor;
                        Location = this.GetRandomLocationForNewEntityOfType( EntranceType,
                            FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, EntranceFacing, Override.None, Configuration.PermanentRandom );
                    }
                    GameEntity Entrance = this.ResultGenerationOnly_AddNewEntity( EntranceType, Location, 1.0f, Configuration.PermanentRandom );
                    if ( Entrance == null )
                        ZenmevelDebugging.ProcessAssertionFailure("Chunk.PerformChunkLoadInitialization: failed to spawn MissionEntrancePortal");
                }
            }


            // Every present entity with stamina above zero that is a vengeful ghost, a monster
            // spawner or any kind of boss is brought back to full stamina on each load.
            for ( int i = 0; i < this.GameEntities.Count; i++ )
            {
                GameEntity Entity = this.GameEntities[ i ];
                if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) || Entity.CurrentStamina <= 0 )
                    continue;

                if ( Entity.TypeData.ActorSubData != null && ( Entity.TypeData.ActorSubData.IsVengefulGhost
                    || Entity.TypeData.ActorSubData.MonsterSpawnerType != MonsterSpawnerType.None ) )
                    Entity.SetStaminaToTrueMax(); //you just freshly spawned
                else if ( Entity.CharacterInstanceSubData != null && Entity.CharacterInstanceSubData.BossType != BossType.None )
                    Entity.SetStaminaToTrueMax(); //you just freshly spawned
            } //end entity loop


            // Threats are rebuilt from scratch on every load. The list is cleared even at
            // GameStart, so a chunk loaded then has no threats.
            this.MacrogameEnvironmentalThreats.Clear();
            if ( Game.Instance.RunStatus != RunStatus.GameStart )
            {
                if (this.Metadata.DungeonNode.Dungeon.IsGroundLevel && 
                    !this.Metadata.DungeonNode.GetIsMissionStagingAreaNode() && 
                    !this.Metadata.DungeonNode.GetIsSecretMissionEntranceNode() && 
                    !this.Metadata.DungeonNode.IsTutorialChunk && 
                    !this.Metadata.IsTestChunk && 
                    this.Region.GetSettlement() == null )
                {
                    Continent Continent = this.Region.SuperRegion.Continent;
                    for ( int i = 0; i < Continent.MacrogameEnvironmentalThreats.Count; i++ )
                    {
                        MacrogameEnvironmentalThreat Thr = Continent.MacrogameEnvironmentalThreats[i];
                        // Uses Manhattan distance on the world map. A region at (10,4) and a
                        // threat at (12,7) are 2+3 = 5 apart, so the threat applies when its
                        // RangeInWorldMapDistance is 5 or more.
                        if ( Mat.ManhattanDistance(ZenmevelPoint.Create( this.Region.WorldMapCoordinateX, this.Region.WorldMapCoordinateY ), Thr.WorldMapCoordinates ) 
                            > Thr.TypeData.RangeInWorldMapDistance )
                            continue;
                        ChunkEnvironmentalThreatData NewThreat = ChunkEnvironmentalThreatData.Create( Thr );
                        // A threat that has just been added starts its countdown at the type's
                        // InitialReloadSeconds, not at any earlier value.
                        NewThreat.RemainingReloadSeconds = Thr.TypeData.InitialReloadSeconds;
                        this.MacrogameEnvironmentalThreats.Add(NewThreat);
                    }
                }
                // A meteor storm is added to depot meteor-storm nodes independently of the
                // ground-level and settlement filter above. It is created brand new on each load.
                if ( this.Metadata.DungeonNode.NodeType == DungeonNodeType.GroundLevelSupplyDepotMeteorStormArea )
                {
                    MacrogameEnvironmentalThreat Creator = MacrogameEnvironmentalThreat.CreateBrandNew( MacrogameEnvironmentalThreatType.MeteorStorm );
                        ChunkEnvironmentalThreatData NewThreat = ChunkEnvironmentalThreatData.Create( Creator );
                    NewThreat.RemainingReloadSeconds = Creator.TypeData.InitialReloadSeconds;
                    this.MacrogameEnvironmentalThreats.Add(NewThreat);
                }
            }

        } //end of if GetShouldMacrogrameBePrimarySimmedByThisProcess


        // Only chunks loaded from local storage look for secret mission doors. A one-shot entrance
        // is ignored once the continent has recorded a conclusion second above zero for this
        // chunk.
        if ( !IsFromTheNetwork )
        {

            if ( Game.Instance.RunStatus != RunStatus.GameStart )
            {
                bool HasSecretMissionDoor = false;
                for ( int i = 0; i < this.GameEntities.Count; i++ )
                {
                    GameEntity Entity = this.GameEntities[i];
                    if ( Entity.TypeData.Category != GameEntityCategory.StaticObject )
                        continue;
                    if ( !Entity.TypeData.StaticObjectSubData.IsDoorToSecretMissionArea )
                        continue;
                    if ( Entity.TypeData.StaticObjectSubData.IsOneShotSecretMissionEntrance && this.Region.SuperRegion.Continent.WorldSecondOfLastSecretMissionConclusionByChunkID.GetItemForKey( this.ChunkPrimaryKeyID ) > 0 )
                        continue; //don't spawn missions where they used to be

                    HasSecretMissionDoor = true;
                    break;
                }

                if (HasSecretMissionDoor )
                {
                    // Generation is not done here. It is queued as an ability use that targets
                    // this region and chunk, and only when the continent has no secret mission for
                    // this chunk yet.
                    bool AlreadyExists = this.Region.SuperRegion.Continent.GetSecretMissionForChunkID( this.ChunkPrimaryKeyID ) != null;
                    if (!AlreadyExists )
                    {
                        QueuedAbilityUse Queued = QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.GenerateSecretMissionForChunk ) );
                        Queued.TargetRegionID = this.Region.RegionPrimaryKeyID;
                        Queued.TargetChunkID = this.ChunkPrimaryKeyID;
                        Game.Instance.QueueAbilityUse( Queued );
                    }
                }
            }
        } //end of just if not from a network


        // The flag is cleared before the final entity fix-ups, which still run in every process as
        // part of this call.
        this.NeedToPerformChunkLoadInitialization = false;

        for ( int i = 0; i < this.GameEntities.Count; i++ )
        {
            GameEntity Entity = this.GameEntities[i];

            // Runs for every entity, whether or not it would pass any of the filters below.
            Entity.SetStatsAndOverridingTierIfNeeded();


            if ( Entity.PlayerCharacterInstanceSubData != null )
            {
                // A player character at an X of zero or less is moved to a valid spot rather than
                // removed, and the removal pass below skips player characters.
                if ( Entity.CurrentLocation.X <= 0 )
                {
                    //If this is a player... and it's invalid... FIX IT!
                    Entity.FindValidLocationIfInvalidAndPlayer();
                }
            }
        }

        if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
        {
            // Iterating backwards keeps RemoveAt safe. With five entities, removing index 3 shifts
            // the old index 4 down to 3, which has already been visited. Non-players are removed
            // when either coordinate is zero or less, while other checks in this method test X
            // alone.
            for ( int i = this.GameEntities.Count - 1; i >= 0; i-- ) //REVERSE LOOP
            {
                GameEntity Entity = this.GameEntities[i];
                if ( Entity.PlayerCharacterInstanceSubData != null )
                    continue;
                if ( Entity.CurrentLocation.X <= 0 || Entity.CurrentLocation.Y <= 0 )
                {
                    this.GameEntities.RemoveAt( i ); //totally remove without notifying anyone
                    continue;
                }
                // Entities whose type self-destructs when unsupported are dropped here if the
                // ground check reports that they are not standing on solid ground.
                if ( Entity.TypeData.SelfDestructsIfNotStandingOnSolidGround && !Entity.CalculateIsStandingOnSolidGroundForRemovalPurposes() )
                {
                    this.GameEntities.RemoveAt( i ); //totally remove without notifying anyone
                    continue;
                }
            }
        } //end of if it should be macrogame sim-ed

        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
        {
            for ( int i = 0; i < this.GameEntities.Count; i++ )
            {
                GameEntity Entity = this.GameEntities[i];
                // Entities that are absent, have no stamina, or are flagged for removal produce no
                // encounter message.
                if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) || Entity.CurrentStamina <= 0
                    || Entity.ToBeRemovedAfterShrinks || Entity.DoNotSetDirectly_ToBeRemovedNow )
                    continue;

                if ( Entity.TypeData.ActorSubData != null && Entity.TypeData.ActorSubData.IsVengefulGhost )
                { //Do the check here - because it needed to not be in the thread!
                    ZenmevelGUIManager.Instance.AddLocalMessage( string.Format(Language.Current.GetValue("VengefulGhostEncountered"), Entity.GetEffectiveEntityName() ), ColorMath.Orange );
                }
                else if ( Entity.CharacterInstanceSubData != null && Entity.CharacterInstanceSubData.BossType != BossType.None )
                {
                    // Boss types not listed in the switch keep the mini-boss key. Each localized
                    // text is formatted with the entity's effective name as its only argument.
                    string Key = "MiniBossEncountered";
                    switch ( Entity.CharacterInstanceSubData.BossType )
                    {
                        case BossType.MicroBoss:
                            Key = "MicroBossEncountered";
                            break;
                        case BossType.Lieutenant:
                            Key = "LieutenantBossEncountered";
                            break;
                        case BossType.Overlord:
                            Key = "OverlordBossEncountered";
                            break;
                    }
                    ZenmevelGUIManager.Instance.AddLocalMessage( string.Format( Language.Current.GetValue( Key), Entity.GetEffectiveEntityName() ), ColorMath.Orange );
                }
            }
        }

        // These two calls run last, after every addition and removal of entities above.
        this.CheckEntityOverridingTiers();
        this.InitializeTilePOIAssociations();
    }

    /// <summary>
    /// Does nothing on the multiplayer server. Elsewhere it preloads images for every tile, entity,
    /// background and foreground decoration and threat, then the region's in-chunk images, so
    /// Region must be set when it is called.
    /// </summary>
    public void PreloadChunkImages()
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;

        if ( this.Tiles != null )
        {
            for ( int Y = 0; Y < this.CurrentHeightInTiles; Y++ )
            {
                for ( int X = 0; X < this.CurrentWidthInTiles; X++ )
                {
                    this.Tiles[Y][X].PreloadAllImages();
                } //X
            } //Y
        }
        for ( int i = 0; i < this.GameEntities.Count; i++ )
            this.GameEntities[i].PreloadAllImages();

        for ( int i = 0; i < this.FloatingDecorationsBackground.Count; i++ )
        {
            FloatingDecoration Decoration = this.FloatingDecorationsBackground[ i ];
            Decoration.PreloadAllImages();
        } //end of decoration loop
        for ( int i = 0; i < this.FloatingDecorationsForeground.Count; i++ )
        {
            FloatingDecoration Decoration = this.FloatingDecorationsForeground[ i ];
            Decoration.PreloadAllImages();
        } //end of decoration loop
        for ( int i = 0; i < this.MacrogameEnvironmentalThreats.Count; i++ )
            this.MacrogameEnvironmentalThreats[i].PreloadAllImages();
        this.Region.PreloadAllInChunkImages();
    }

    /// <summary>
    /// Writes the section markers 1, 2, 3, 4, 6 and 8 in that order, with 7 only for network sends
    /// and 9 only when rising lava is set, and ends with -1. Every value after the first is
    /// preceded by a delimiter. A reader has to consume the fields in exactly this order.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork )
    {
        if ( this.ShouldBeDumpedFromMemory )
            ZenmevelDebugging.ProcessAssertionFailure( "SerializeTo: this's ShouldBeDumpedFromMemory flag is set!" );

        // The version follows marker 1 directly, so a reader knows the format before it parses
        // anything else.
        OutputBuffer.Add( 1 ).AddDelimiterAnd( CHUNK_SERIALIZATION_VERSION ); //then write the version number in a specific place
        // The header order is ID, width, height, seed, region ID and light amount. Network sends
        // append the paused flag after these.
        OutputBuffer.AddDelimiterAnd( 2 ).AddDelimiterAnd( this.ChunkPrimaryKeyID ).AddDelimiterAnd( this.CurrentWidthInTiles ).AddDelimiterAnd( this.CurrentHeightInTiles )
            .AddDelimiterAnd( this.RandomSeedForGeneratingNonSerializedStuff ).AddDelimiterAnd( this.RegionPrimaryKeyID ).AddDelimiterAnd( this.LightAmountInt );
        if ( IsForSendingOverNetwork )
            OutputBuffer.AddDelimiterAnd( this.IsChunkSimulationPaused );
        
        OutputBuffer.AddDelimiterAnd( 3 ); //first write the tile info
        // No tile count is written, so a reader has to take width times height from the header: a
        // 40 by 30 chunk writes 1200 tile records. When Tiles is null, no tile records follow,
        // even though width and height are still written.
        if ( this.Tiles != null ) 
        {
            for ( int Y = 0; Y < this.CurrentHeightInTiles; Y++ )
            {
                for ( int X = 0; X < this.CurrentWidthInTiles; X++ )
                {
                    OutputBuffer.AddDelimiter();
                    this.Tiles[Y][X].SerializeTo( OutputBuffer );
                } //X
            } //Y
        }

        OutputBuffer.AddDelimiterAnd( 4 ); //Entities
        // Entities are walked twice because their count has to come before their records. Both
        // passes must give the same answer from GetShouldEntityBeSerialized. For each excluded
        // entity, the first pass stores its current location in its NPC descriptor, if one exists.
        int EntityCount = 0;
        for ( int i = 0; i < this.GameEntities.Count; i++ )
        {
            GameEntity Entity = this.GameEntities[ i ];
            if ( !GetShouldEntityBeSerialized( Entity, IsForSendingOverNetwork ) )
            {
                //some stuff needs to not be on the map but still on the server; we don't want them saved off to disk or sent over to the client
                NPCStateDescriptor Descriptor = World.Instance.FindDescriptorForNPC(Entity.PrimaryKeyID );
                if ( Descriptor != null )
                    Descriptor.LocationWithinChunk = Entity.CurrentLocation;
                //and ignore them here
                continue;
            } else
                EntityCount++;
        }
        OutputBuffer.AddDelimiterAnd( EntityCount );
        for ( int i = 0; i < this.GameEntities.Count; i++ )
        {
            GameEntity Entity = this.GameEntities[ i ];
            if ( !GetShouldEntityBeSerialized( Entity, IsForSendingOverNetwork ) )
            {
                //already handled above
                continue;
            }
            OutputBuffer.AddDelimiter();
            Entity.SerializeTo( OutputBuffer, IsForSendingOverNetwork );
        }

        OutputBuffer.AddDelimiterAnd( 6 ); //Floating decorations
        // One combined count is written, then all background decorations followed by all
        // foreground decorations.
        OutputBuffer.AddDelimiterAnd( this.FloatingDecorationsBackground.Count + this.FloatingDecorationsForeground.Count );
        for ( int i = 0; i < this.FloatingDecorationsBackground.Count; i++ )
        {
            FloatingDecoration Decoration = this.FloatingDecorationsBackground[ i ];
            OutputBuffer.AddDelimiter();
            Decoration.SerializeTo( OutputBuffer );
        } //end of decoration loop
        for ( int i = 0; i < this.FloatingDecorationsForeground.Count; i++ )
        {
            FloatingDecoration Decoration = this.FloatingDecorationsForeground[ i ];
            OutputBuffer.AddDelimiter();
            Decoration.SerializeTo( OutputBuffer );
        } //end of decoration loop
        if ( IsForSendingOverNetwork )
        {
            // Threats go only to network clients. Saves to disk leave them out, and initialization
            // rebuilds the list on load.
            OutputBuffer.AddDelimiterAnd( 7 ); //threats
            OutputBuffer.AddDelimiterAnd( this.MacrogameEnvironmentalThreats.Count );
            for ( int i = 0; i < this.MacrogameEnvironmentalThreats.Count; i++ )
            {
                OutputBuffer.AddDelimiter();
                // For each entry, only the wrapped Threat object's serialization is written.
                this.MacrogameEnvironmentalThreats[i].Threat.SerializeTo( OutputBuffer );
            }
        }
        OutputBuffer.AddDelimiterAnd( 8 );
        // Saving this time lets the 250-second spawn check measure elapsed world time across saves
        // and loads.
        OutputBuffer.AddDelimiterAnd( this.LastRecordedNumberOfFullSecondsElapsedSinceFirstStarted );
        if ( this.RisingLavaTileLayerTypeData != null )
        {
            // This optional section holds the lava layer type as its integer enum value, followed
            // by the current lava height.
            OutputBuffer.AddDelimiterAnd( 9 );
            OutputBuffer.AddDelimiterAnd( (int)this.RisingLavaTileLayerTypeData.Type );
            OutputBuffer.AddDelimiterAnd( this.RisingLavaHeight );
        }

        // The -1 marks the end of the chunk data, after any optional sections.
        OutputBuffer.AddDelimiterAnd( -1 ); //Mark the end of the buffer for now

    }

}
