/*
 * Decides whether a chunk gets monsters and how many, and answers related questions about its
 * dungeon node. On first creation, DoInitialChunkCreationMonsterSpawn seeds
 * workingPopulationRandom from the node and places nests through SeedMonsterNestsInChunk.
 * DoPostCreationMonsterSpawn then turns live nests and the budget already used into a population
 * budget, which SpawnMonstersWithBudget spends on types drawn from Region.workingEntityDrawBag
 * after FillEffectiveEntityDrawBag fills it. The shared generator, workingTiles, workingTiles2 and
 * that draw bag carry state between these steps, so their order matters. The same partial class
 * also marks unexplored points of interest, places settlement parallax structures, counts players
 * in the dungeon and sorts node types.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Object=UnityEngine.Object;

public partial class Chunk {

        /// <summary>
        /// Returns (-1,-1) when the structure has no parallax image. Otherwise it maps the
        /// structure's draw layer to a depth factor, from 0.84 for the furthest layer to 1 for the
        /// closest, and passes that factor to Mat.ConvertDesiredScreenPointToParallaxPoint as both
        /// of its factors. Floating structures are placed 400 less in Y than the highest sky tile.
        /// Bobbing structures then get a Y offset that changes over NonSimTime.
        /// </summary>
        public ZenmevelPoint GetScreenPointForSettlementStructure( CityStructure Structure, int DesiredPositionX, int LastHighestSkyTileYScreen ) {
            if ( Structure.TypeData.SettlementParallaxBackgroundImage == null ) {
                return ZenmevelPoint.Create( -1, -1 );                
            }
            // Layers not listed in the switch keep the factor 1f, which is the same as
            // ExtremelyClose.
            float layer1 = 1f;
            switch (Structure.TypeData.Layer) {
                case DrawLayer.BackgroundSettlementStructures_BehindParallax1:
                    layer1 = 0.84f;
                    break;
                case DrawLayer.BackgroundSettlementStructures_FurtherBack:
                    layer1 = 0.88f;
                    break;
                case DrawLayer.BackgroundSettlementStructures_Normal:
                    layer1 = 0.92f;
                    break;
                case DrawLayer.BackgroundSettlementStructures_Closer:
                    layer1 = 0.96f;
                    break;
                case DrawLayer.BackgroundSettlementStructures_ExtremelyClose:
                    layer1 = 1f;
                    break;
            }
            int DesiredPositionY;
            if ( Structure.TypeData.IsFloatingAboveCity ) {
                DesiredPositionY = LastHighestSkyTileYScreen - 400;
            } else {
                DesiredPositionY = LastHighestSkyTileYScreen;
            }
            // Only X is run through PointToCursor. Y stays in the caller's screen terms, based on
            // LastHighestSkyTileYScreen.
            DesiredPositionX = Game.Instance.PointToCursor( ZenmevelPoint.Create( DesiredPositionX, 0 ) ).X;
            float layer2 = 1f;
            switch (Structure.TypeData.Layer) {
                case DrawLayer.BackgroundSettlementStructures_BehindParallax1:
                    layer2 = 0.84f;
                    break;
                case DrawLayer.BackgroundSettlementStructures_FurtherBack:
                    layer2 = 0.88f;
                    break;
                case DrawLayer.BackgroundSettlementStructures_Normal:
                    layer2 = 0.92f;
                    break;
                case DrawLayer.BackgroundSettlementStructures_Closer:
                    layer2 = 0.96f;
                    break;
                case DrawLayer.BackgroundSettlementStructures_ExtremelyClose:
                    layer2 = 1f;
                    break;
            }
            
            ZenmevelPoint result = Mat.ConvertDesiredScreenPointToParallaxPoint(layer2, layer1, DesiredPositionX, DesiredPositionY);
            if ( Structure.TypeData.HasBobbingMotion ) {
                // Sin ranges over -1..1, so the offset is a rounded value from -2 to 2 pixels.
                // Multiplying NonSimTime by 4 gives one full cycle about every 1.57 time units.
                result.Y += Mathf.RoundToInt( Mathf.Sin( Game.Instance.NonSimTime * 4f ) * 2f );
            }
            return result;
        }

        /// <summary>
        /// Counts connected players whose controlled entity is in this chunk or in any chunk with
        /// the same DungeonID. Each account is counted at most once, because the two matches are an
        /// if/else pair.
        /// </summary>
        public int GetNumberOfPlayersInDungeon () {
            int count = 0;
            // -100 is the fallback when this chunk has no dungeon. In that case only players
            // standing in this exact chunk are normally counted.
            int dungeonID = -100;
            if ( Metadata != null && Metadata.DungeonNode != null && Metadata.DungeonNode.Dungeon != null ) dungeonID = Metadata.DungeonNode.Dungeon.DungeonID;
            foreach ( PlayerAccount account in World.Instance.AllPlayerAccounts ) {
                if ( !account.IsConnected ) continue;
                if ( account.CurrentlyControlledEntity == null ) continue;
                if ( account.CurrentlyControlledEntity.CurrentChunk == null ) continue;
                Chunk checkingChunk = account.CurrentlyControlledEntity.CurrentChunk;
                if ( checkingChunk.ChunkPrimaryKeyID == this.ChunkPrimaryKeyID ) {
                    count++;
                } else if ( checkingChunk.Metadata != null && checkingChunk.Metadata.DungeonNode != null
                    && checkingChunk.Metadata.DungeonNode.Dungeon != null ) {
                    if ( checkingChunk.Metadata.DungeonNode.Dungeon.DungeonID == dungeonID ) {
                        count++;
                    }
                }
            }
            return count;
        }
        
        /// <summary>
        /// Runs at chunk creation and has three phases: seed nests and monsters, mark unexplored
        /// points of interest, and log the time taken. Chunks with no Tiles are skipped completely.
        /// </summary>
        public void DoInitialChunkCreationMonsterSpawn() {

            if (Tiles == null) return;

            long StartMS = MapGenerator.timer.ElapsedMilliseconds;



            long EndMS;
            if (!Metadata.DungeonNode.HasBeenDestroyed) {

                bool ShouldHaveMonsterSpawners = GetShouldHaveStandardMonsterSpawners(false);

                // This step is sufficiently costly that its worth only setting up for a Chunk thats actually 
                // going to have monsters in it.                
                if (GetShouldSeedEnemiesInChunk()) {
                    // The seed is MapRandomSeed plus NodeID, so the same node gets the same nest
                    // choices each time. SpawnMonstersWithBudget later reseeds with this same
                    // value before it spawns monsters.
                    workingPopulationRandom.ReinitializeWithSeed(this.Metadata.DungeonNode.Dungeon.MapRandomSeed + this.Metadata.DungeonNode.NodeID);
                    if ( ShouldHaveMonsterSpawners ) {
                        this.SeedMonsterNestsInChunk();
                    }
                    // Passing -1 tells DoPostCreationMonsterSpawn not to assume any budget beyond
                    // what the chunk's entities already use. A null Result means newly spawned
                    // entities are not reported to anyone.
                    DoPostCreationMonsterSpawn( -1, null );
                }
            }
            // workingTiles is reused here for candidate seed tiles, and workingTiles2 for tiles
            // that already hold a point of interest. Both are shared scratch lists, so they are
            // cleared before this use and after it.
            workingTiles.Clear();
            workingTiles2.Clear();
            
            int TotalEntityLacunaePresent = 0;
            int TotalOccupiedLacunaePresent = 0;
            // One pass over every tile. Tiles that already have a point of interest count as
            // occupied. Entity-seed tiles that have none become candidates.
            for ( int y = 0; y < this.CurrentHeightInTiles; y++ ) {
                for ( int x = 0; x < this.CurrentWidthInTiles; x++ ) {
                    Tile tile = this.Tiles[y][x];
                    if ( tile.PointOfInterestType != TilePointOfInterestType.None ) {
                        TotalOccupiedLacunaePresent++;
                        workingTiles2.Add( tile );
                    }
                    if ( tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny || tile.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny
                        || tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny ) {
                        TotalEntityLacunaePresent++;
                        if ( tile.PointOfInterestType == TilePointOfInterestType.None )
                            workingTiles.Add( tile );
                    }

                }
            }
                    
            // The target is one point of interest per ten entity-seed tiles, with integer
            // division. For example, 47 seed tiles give 4. Points of interest that already exist
            // count toward this target, so if 4 are already present, none are added.
            int LacunaeToAssign = (TotalEntityLacunaePresent / 10);
            int width = this.CurrentWidthInPixels;
            int height = this.CurrentHeightInPixels;
            while ( ( TotalOccupiedLacunaePresent < LacunaeToAssign )
                    && workingTiles.Count > 0 ) {
                // Draws from workingPopulationRandom in whatever state the earlier spawning left
                // it. Each drawn candidate is removed whether it is used or not, so the loop
                // always ends.
                int ran = workingPopulationRandom.Next( 0,workingTiles.Count );
                Tile tile = workingTiles[ran];
                workingTiles.RemoveAt( ran );
                bool skip = false;
                for ( int i = 0; i < workingTiles2.Count; i++ ) {
                    Tile otherTile = workingTiles2[i];
                    // A candidate closer than 20 tiles to any occupied tile, as measured by
                    // Mat.DistanceBetweenPoints, is dropped. This keeps points of interest spread
                    // apart.
                    if ( Mat.DistanceBetweenPoints( tile.ColumnInChunk, tile.RowInChunk,
                                                    otherTile.ColumnInChunk, otherTile.RowInChunk ) < 20 ) {
                        skip = true;
                        break;
                    }
                }
                if (skip) continue;

                // Accepted tiles join workingTiles2, so later candidates must also keep their
                // distance from them.
                tile.PointOfInterestType = TilePointOfInterestType.Unexplored;
                workingTiles2.Add( tile );
                TotalOccupiedLacunaePresent++;
            }
            workingTiles.Clear();
            workingTiles2.Clear();



            EndMS = MapGenerator.timer.ElapsedMilliseconds;
            // Runs that take more than 100 ms are logged, except on a multiplayer server.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) {
                long diff = EndMS - StartMS;
                if ( diff > 100 ) {
                    Debug.Log( "Population Pattern Elapsed MS: " + diff );
                }

            }
        }

	    /// <summary>
	    /// Returns true only for interior dungeons whose generation style is not one of the four
	    /// large or boss styles listed. A missing node, or any dungeon that is not an interior,
	    /// returns false.
	    /// </summary>
	    public bool CalculateIsSmallInterior() {
		    if ( this.Metadata == null || this.Metadata.DungeonNode == null ) return false;

		    if ( !this.Metadata.DungeonNode.Dungeon.IsInterior ) return false;

		    InteriorGenerationStyle style = ChunkMetadata.CalculateInteriorGenerationStyle( this.Metadata.DungeonNode, this.Region );
		    switch ( style ) {
		        case InteriorGenerationStyle.FunkyInteriorWalls:
		        case InteriorGenerationStyle.GeneralBossRoom:
		        case InteriorGenerationStyle.OverlordBossRoom:
		        case InteriorGenerationStyle.GeneralBossRoomUnderwater:
			        return false;
		    }
		    return true;
	    }

	    /// <summary>
	    /// Every underground dungeon counts, and so does every interior that
	    /// CalculateIsSmallInterior does not call small. Ground-level chunks and chunks without a
	    /// node return false.
	    /// </summary>
	    public bool CalculateIsUndergroundOrLargeInterior () {
		    if ( this.Metadata == null || this.Metadata.DungeonNode == null ) return false;
		    if ( this.Metadata.DungeonNode.Dungeon.IsUnderground ) return true;
		    if ( !this.Metadata.DungeonNode.Dungeon.IsInterior ) return false;
		    return !CalculateIsSmallInterior();
	    }

        /// <summary>
        /// Works out how much population budget the chunk still lacks and spends it through
        /// SpawnMonstersWithBudget. Chunks that are destroyed, that have no Tiles, or whose node
        /// type may not be seeded get nothing.
        /// </summary>
        public void DoPostCreationMonsterSpawn( int ActAsIfAtLeastThisMuchBudgetIsAlreadySpent, AbilityUseResult Result ) {

            int LandActorFactor = 30;
            int BudgetPerActor = 10000;

            

            if (Tiles == null) return;
            if ( this.Metadata.DungeonNode.HasBeenDestroyed ) return;
            if ( !GetShouldSeedEnemiesInChunk() ) return;


            int AlreadyConsumed = GetCurrentlyConsumedPopulationBudget();
            // The caller can raise the spent amount but cannot lower it. For example, if 15000 is
            // already consumed and the argument is 20000, 20000 is used; a negative argument
            // changes nothing.
            if ( ActAsIfAtLeastThisMuchBudgetIsAlreadySpent >= 0 && ActAsIfAtLeastThisMuchBudgetIsAlreadySpent > AlreadyConsumed ) AlreadyConsumed = ActAsIfAtLeastThisMuchBudgetIsAlreadySpent;

            // Passing true means an NPC-rescue node only counts as having nests while an NPC is
            // being rescued there.
            bool ShouldHaveMonsterSpawners = GetShouldHaveStandardMonsterSpawners(true);

            List<ZenmevelPoint> AbsentPreferredSpawnPoints = null;
            int MonsterPresenceCount = 0;
            if ( ShouldHaveMonsterSpawners ) {
                // Records the location of every standard nest that is not suppressed, including
                // nests considered absent. Only nests that are present add to
                // MonsterPresenceCount.
                for ( int i = 0; i < this.GameEntities.Count; i++ ) {
                    GameEntity entity = this.GameEntities[i];
                    if ( entity.TypeData.Category != GameEntityCategory.Actor ) continue;
                    if ( entity.TypeData.ActorSubData.MonsterSpawnerType != MonsterSpawnerType.StandardForChunk ) continue;
                    if ( entity.CalculateIsBeingSuppressed() ) continue;
                    if ( AbsentPreferredSpawnPoints == null ) AbsentPreferredSpawnPoints = new List<ZenmevelPoint>();
                    AbsentPreferredSpawnPoints.Add( entity.CurrentLocation );
                    if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) ) continue;
                    MonsterPresenceCount++;
                }
            }

            int IdealActorCount;
            if ( GetShouldHaveStandardMonsterSpawners(true) ) {
                // Each present nest is worth 10000 budget, so 3 present nests give 30000. With
                // none present the result is 0, and the method returns below before the region
                // floor can apply.
                IdealActorCount = MonsterPresenceCount * BudgetPerActor;
            } else {
                //for things that don't normally get monster nests... we still want to do SOMETHING.
                IdealActorCount = this.entitySeedInteractiveSurfaceOrUndergroundTiles.Count / LandActorFactor * BudgetPerActor;
                if ( IdealActorCount < 1 ) IdealActorCount = 1;
            }

            if ( IdealActorCount <= 0 ) return;

            // The region's floor only ever raises the figure. For example, 1 is raised to the
            // floor value.
            if ( IdealActorCount < this.Region.TypeData.PopulationBudgetPerChunkFloor ) IdealActorCount = this.Region.TypeData.PopulationBudgetPerChunkFloor;

            // Doubling comes after the floor and before the consumed amount is subtracted. For
            // example, 20000 with a stash becomes 40000, and with 25000 consumed, 15000 is spent.
            if ( Metadata.DungeonNode.HasStash ) IdealActorCount *= 2;

            IdealActorCount -= AlreadyConsumed;
            if (IdealActorCount <= 0 ) return;


            //Then spawn all of them with that population budget
            this.SpawnMonstersWithBudget(IdealActorCount, this.Metadata.DungeonNode.Dungeon.MapRandomSeed+Metadata.DungeonNode.NodeID, true, AbsentPreferredSpawnPoints, Result);
        }

        /// <summary>
        /// Spends Budget by repeatedly drawing an entity type and placing it. Each placed actor's
        /// PopulationBudgetCost is subtracted, so the last placement can overshoot. For example,
        /// with 5000 left, an actor costing 10000 is still placed and the loop stops at -5000. The
        /// draw bag must already be filled for this chunk, which happens a few lines below.
        /// </summary>
        public void SpawnMonstersWithBudget( int Budget, int RandomSeed, bool SpawnDirectlyOnPointsInsteadOfNearThem, List<ZenmevelPoint> PreferredSpawnPoints, AbilityUseResult Result ) {

            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
                ZenmevelDebugging.ProcessAssertionFailure( "Error: Chunk.SpawnMonstersWithBudget called on MultiplayerClient!" );

            int MaximumPlacementFailures = 20;
            int DistanceFromPlayerAllowed = 300;

            // Reseeding makes the sequence of types and locations repeat for a given seed, apart
            // from the preferred-point pick noted below.
            workingPopulationRandom.ReinitializeWithSeed( RandomSeed );
            FillEffectiveEntityDrawBag( BossType.None, false, MigrationType.Normal );

            int PlacementFailures = 0;
            int NoEntityFailures = 0;
            while (Budget > 0) {
                // Picks with replacement, so one type can come up again and again. A None result
                // does not spend budget, and more than 100 in a row end the loop.
                GameEntityType type = Region.workingEntityDrawBag.PickRandomItemAndReplace(workingPopulationRandom);
                if (type == GameEntityType.None) {
                    NoEntityFailures++;
                    if (NoEntityFailures > 100 ) break;
                    continue;
                }
                NoEntityFailures = 0;

                ZenmevelPoint point;
                if ( PreferredSpawnPoints != null && PreferredSpawnPoints.Count > 0 ) {
                    if ( SpawnDirectlyOnPointsInsteadOfNearThem ) {
                        // When spawning directly on preferred points, the point comes from
                        // Configuration.PermanentRandom instead of the seeded generator, so which
                        // point is chosen does not follow RandomSeed.
                        point = PreferredSpawnPoints[Configuration.PermanentRandom.Next( 0, PreferredSpawnPoints.Count )];
                    } else {
                        point = GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC,
                            PreferredSpawnPoints[workingPopulationRandom.Next( 0, PreferredSpawnPoints.Count )], CollisionFlags.None, PlayerCollisionType.None, DistanceFromPlayerAllowed, true,
                            SortMethod.Random, Override.None, workingPopulationRandom);
                    }
                } else {
                    point = GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None,
                        DistanceFromPlayerAllowed, true, SortMethod.Random, Override.None, workingPopulationRandom);
                }
                // An X of 0 or less means no location was found. One more search with
                // Override.ForceAbsolutelyAnywhere follows before this counts as a failure.
                if (point.X <= 0)
                    point = this.GetRandomLocationForNewEntityOfType(type, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None,
                        DistanceFromPlayerAllowed, false, SortMethod.Random, Override.ForceAbsolutelyAnywhere, workingPopulationRandom);

                if (point.X <= 0) {
                    PlacementFailures++;
                    // More than 20 placement failures in a row end the spawn with the remaining
                    // budget unspent. Any success resets the count.
                    if (PlacementFailures > MaximumPlacementFailures) return;
                    continue;
                }
                PlacementFailures = 0;
                
                GameEntity entity = ResultGenerationOnly_AddNewEntity(type, point, 0.05f, workingPopulationRandom);
                if (Result != null)
                    Result.AddNewlySpawnedEntity(entity);
                Budget -= entity.TypeData.ActorSubData.PopulationBudgetCost;
            }
        }

        /// <summary>
        /// Boss chunks, former boss chunks and nodes that should have invincible spawners always
        /// get standard nests. For NPC-rescue nodes the flag decides: false means yes, and true
        /// means only while an NPC is being rescued here.
        /// </summary>
        public bool GetShouldHaveStandardMonsterSpawners(bool ShouldCareAboutNPCRescueInProgress) {
            if ( this.Metadata == null || this.Metadata.DungeonNode == null ) return false;
            if ( this.Metadata.DungeonNode.IsBossChunk ) return true;
            if ( this.Metadata.DungeonNode.IsFormerBossChunk ) return true;
            if ( this.Metadata.DungeonNode.GetIsNPCRescueMissionNode() ) {
                if ( ShouldCareAboutNPCRescueInProgress )
                    return GetIsNPCBeingRescuedHere();
                else
                    return true;
            }
            if (this.Metadata.DungeonNode.GetIsNodeThatShouldHaveInvincibleMonsterSpawners()) return true;
            return false;
        }
        /// <summary>
        /// Adds up the costs of non-boss actors that are on the monster team or hate everyone, with
        /// a positive cost and at least Normal scale. Stances not listed fall through and are
        /// counted.
        /// </summary>
        public int GetCurrentlyConsumedPopulationBudget() {
            // Feeds DoPostCreationMonsterSpawn, which subtracts this total from the ideal budget.
            // Monsters already present therefore reduce how many new ones are spawned.
            int Output = 0;
            for ( int i = 0; i < this.GameEntities.Count; i++ ) {
                GameEntity entity = this.GameEntities[i];
                if ( entity.TypeData.Category != GameEntityCategory.Actor ) continue;
                if ( entity.CharacterInstanceSubData != null && entity.CharacterInstanceSubData.BossType != BossType.None ) continue;
                if ( entity.TypeData.ActorSubData.PopulationBudgetCost <= 0 ) continue;
                switch ( entity.TypeData.CollisionProfile.AttackStance ) {
                    case AttackStance.IAmOnTheMonsterTeam:
                    case AttackStance.HatesEveryone:
                        //yep, this one checks out
                        break;
                    case AttackStance.LovesEveryone:
                    case AttackStance.IAmOnThePlayerTeam:
                        continue;
                }

                // The scale check happens after the stance switch, so it applies to every stance
                // that was not skipped there.
                if (entity.TypeData.ActorSubData.MonsterScale < MonsterScale.Normal) continue;

                Output += entity.TypeData.ActorSubData.PopulationBudgetCost;
            }
            return Output;
        }
        
        /// <summary>
        /// Works out how many nests are wanted, subtracts the live standard nests already in the
        /// chunk and places the rest, all of one randomly chosen nest type. It uses
        /// workingPopulationRandom in its current state, so the result depends on what seeded it
        /// before this call.
        /// </summary>
        public void SeedMonsterNestsInChunk() {
            int IdealMonsterNestCount;
            if ( this.Region.TypeData.UsesUnderwaterMonsterNests ) {
                int NumWatery = 0;
                for (int y = 0; y < this.CurrentHeightInTiles; y++) {
                    for (int x = 0; x < this.CurrentWidthInTiles; x++) {
                        if (this.Tiles[y][x].GetLayerTypeData(TileLayerFunction.CenterWater).CollisionProfile.WaterType != WaterType.None)
                            NumWatery++;
                    }
                }
                // Underwater regions get one nest per 900 tiles that have water in the CenterWater
                // layer. For example, 2000 watery tiles give 2.
                IdealMonsterNestCount = NumWatery / 900;
            } else {
                int LandNestFactor = this.Metadata.DungeonNode.IsBossChunk ? 50 : 30;
                // Land regions use seed tiles divided by 50 in boss chunks and by 30 elsewhere.
                // For example, 150 tiles give 3 nests in a boss chunk and 5 in other chunks.
                IdealMonsterNestCount = this.entitySeedInteractiveSurfaceOrUndergroundTiles.Count / LandNestFactor;
            }
            // The minimum of 2 is applied before existing nests are subtracted. So a chunk that
            // already has 2 or more live nests can end up needing none.
            if (IdealMonsterNestCount < 2) IdealMonsterNestCount = 2;

            //Count all present monster nests, and don't generate new ones if there are already as many there as desired
            for ( int i = 0; i < this.GameEntities.Count; i++ ) {
                GameEntity entity = this.GameEntities[i];
                // Nests that are absent or have no stamina left are not counted, so they get
                // replaced.
                if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking )
                            || entity.CurrentStamina <= 0 ) continue;
                if ( entity.TypeData.ActorSubData != null && entity.TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.StandardForChunk ) {
                    IdealMonsterNestCount--;
                }
            }
            if ( Metadata == null || Metadata.DungeonNode == null ) return;
            if (!GetShouldSeedEnemiesInChunk()) return;
            
            int attemptFailures = 0;
            int DistanceFromPlayerAllowed = 300;
            int MaximumPlacementFailures = 3;
            GameEntity entityPlaced;
            GameEntityType entityTypeToUse;
            // All nests placed in one call share this type. Invincible-spawner nodes take priority
            // over the underwater choice.
            if ( Metadata.DungeonNode.GetIsNodeThatShouldHaveInvincibleMonsterSpawners() )
                entityTypeToUse = InvincibleLandMonsterNestTypes[workingPopulationRandom.Next( 0, InvincibleLandMonsterNestTypes.Length )];
            else if ( this.Region.TypeData.UsesUnderwaterMonsterNests )
                entityTypeToUse = UnderwaterMonsterNestTypes[ workingPopulationRandom.Next( 0, UnderwaterMonsterNestTypes.Length ) ];
            else
                entityTypeToUse = LandMonsterNestTypes[ workingPopulationRandom.Next( 0, LandMonsterNestTypes.Length ) ];
            // If the count is zero or negative, this loop does not run. For example, 5 wanted with
            // 3 live nests places 2.
            for ( int i = 0; i < IdealMonsterNestCount; i++ ) {
                ZenmevelPoint point = GetRandomLocationForNewEntityOfType(entityTypeToUse, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None,
                                DistanceFromPlayerAllowed, true, SortMethod.Random, Override.None, workingPopulationRandom);
                // Here a negative X marks a failure. More than 3 failures in a row stop placement
                // early, and a success resets the count.
                if ( point.X < 0 ) {
                    //This means... not a single monster nest could be placed because of conflicts with existing entities, etc, and that we've exhausted all possibilities of where to place it
                    attemptFailures++;
                    if ( attemptFailures > MaximumPlacementFailures ) break;
                } else {
                    attemptFailures = 0;
                    entityPlaced = ResultGenerationOnly_AddNewEntity(entityTypeToUse, point, 1f, workingPopulationRandom);
                }
            }
        }
        /// <summary>
        /// Uses false, so NPC-rescue nodes get their nests back whether or not a rescue is in
        /// progress.
        /// </summary>
        public void RespawnStandardMonsterNests() {
            if ( !GetShouldHaveStandardMonsterSpawners(false) ) return;

            this.SeedMonsterNestsInChunk();
        }
        
        /// <summary>
        /// Fills Region.workingEntityDrawBag, a bag owned by the region, from the continent tier,
        /// the chunk tier, the dungeon's ground, underground and interior flags, the boss type, the
        /// migration type and the parent mission's data. Setting
        /// IgnoreInteriorUndergroundSurfaceRestrictions passes false for all three location flags.
        /// The mission data is only looked up when ParentMissionTypeID is above 0.
        /// </summary>
        public void FillEffectiveEntityDrawBag( BossType ForBossTypeIfAny, bool IgnoreInteriorUndergroundSurfaceRestrictions, MigrationType MigrationType ) {
            DungeonMetadata Dungeon = this.Metadata.DungeonNode.Dungeon;
            MissionTypeData missionData = Dungeon.ParentMissionTypeID > 0 ? MissionTypeData.Lookup[Dungeon.ParentMissionTypeID] : null;
            
            this.Region.FillWorkingEntityDrawBag( this.Region.SuperRegion.Continent.GetCurrentContinentTier(), GetEffectiveChunkTier(), Dungeon.IsGroundLevel&&!IgnoreInteriorUndergroundSurfaceRestrictions, Dungeon.IsUnderground&&!IgnoreInteriorUndergroundSurfaceRestrictions, Dungeon.IsInterior&&!IgnoreInteriorUndergroundSurfaceRestrictions, ForBossTypeIfAny, MigrationType, missionData );
        }

        public bool GetShouldSeedEnemiesInChunk() {
            // A chunk with no metadata or node is treated as seedable.
            if ( Metadata == null || Metadata.DungeonNode == null ) return true;
            // Settlements, staging areas, entrances, finales and similar node types get no seeded
            // enemies. Tutorial chunks are also excluded, just below.
            switch ( this.Metadata.DungeonNode.NodeType ) {
                case DungeonNodeType.GroundLevelSettlement:
                case DungeonNodeType.GroundLevelTest:
                case DungeonNodeType.GroundLevelPotentialWindshelter:
                case DungeonNodeType.GroundLevelActualWindshelter:
                case DungeonNodeType.UndergroundNeutralIlariStone:
                case DungeonNodeType.InteriorMissionFinale:

                case DungeonNodeType.GroundLevelMissionStagingArea:
                case DungeonNodeType.GroundLevelMutualBaseAttackBattleground:

                case DungeonNodeType.GroundLevelSecretMissionEntrance:
                case DungeonNodeType.InteriorSecretMissionEntrance:
                case DungeonNodeType.UndergroundSecretMissionEntrance:

                case DungeonNodeType.InteriorMissionStagingArea:
                case DungeonNodeType.UndergroundMissionStagingArea:
                case DungeonNodeType.InteriorRescueMissionEntrance:
                case DungeonNodeType.InteriorFormerRescueMissionEntrance:
                case DungeonNodeType.UndergroundRescueMissionEntrance:
                case DungeonNodeType.UndergroundFormerRescueMissionEntrance:
                    
                    return false;
            }
            if ( this.Metadata.DungeonNode.IsTutorialChunk ) return false;
            
            return true;
        }
        /// <summary>
        /// A chunk with no metadata or node returns true.
        /// </summary>
        public bool GetMaySeedEntitiesThatMayNotBeSeededInSmallishChunks () {
            if ( Metadata == null || Metadata.DungeonNode == null ) return true;
            switch ( this.Metadata.DungeonNode.NodeType ) {
                //These are irregular structures, so don't have enemies put in them that would tend to look bizarre
                case DungeonNodeType.InteriorMissionFinale:
                case DungeonNodeType.GroundLevelMissionStagingArea:
                case DungeonNodeType.GroundLevelSecretMissionEntrance:
                case DungeonNodeType.InteriorSecretMissionEntrance:
                case DungeonNodeType.UndergroundSecretMissionEntrance:
                case DungeonNodeType.InteriorMissionStagingArea:
                case DungeonNodeType.UndergroundMissionStagingArea:
                case DungeonNodeType.InteriorRescueMissionEntrance:
                case DungeonNodeType.InteriorFormerRescueMissionEntrance:
                case DungeonNodeType.UndergroundRescueMissionEntrance:
                case DungeonNodeType.UndergroundFormerRescueMissionEntrance:
                    return false;
            }
            //Everything else does auto-generation
            return true;
        }
        
        /// <summary>
        /// Returns the last row Y, scanning down the whole column, for which the tile at row Y+1 is
        /// missing or empty for sky purposes. The scan does not stop at the first solid tile. For
        /// example, if rows 1 and 2 are empty, row 3 is solid and all lower rows are solid, the
        /// result is 1. It returns -1 when Tiles is null or no row qualifies.
        /// </summary>
        public int GetRowOfBottommostSkyTileIncludingXCoordinate (int X) {
            if ( this.Tiles == null ) return -1;
            int Output = -1;

            // This shifts X right by 6, which divides it by 64. The result is used as a tile
            // coordinate.
            int TileX = X >> 6; //fast divide by 64

            for (int Y = 0; Y < this.CurrentHeightInTiles; Y++) {
                Tile checkingTile = this.GetTileAtTileCoordinate (TileX, Y+1);
                if (checkingTile != null && !(checkingTile.GetIsEmptyForSkyPurposes())) continue;
                Output = Y;
            }
            return Output;
        }

        /// <summary>
        /// Returns null when the chunk has no region or super-region. Otherwise the continent looks
        /// up the secret mission by this chunk's key.
        /// </summary>
        public Mission GetSecretMissionOrNull () {
            if ( this.Region == null || this.Region.SuperRegion == null ) return null;
            return this.Region.SuperRegion.Continent.GetSecretMissionForChunkID(this.ChunkPrimaryKeyID);
        }
        /// <summary>
        /// Looks up the mission by the dungeon's ParentMissionID. Returns null if any link from the
        /// chunk to the continent is missing.
        /// </summary>
        public Mission GetContainingMissionOrNull () {
            if ( Metadata == null || Metadata.DungeonNode == null ) return null;
            if ( this.Region == null || this.Region.SuperRegion == null ) return null;
            return this.Region.SuperRegion.Continent.GetMissionByID( this.Metadata.DungeonNode.Dungeon.ParentMissionID );
        }

        /// <summary>
        /// True only for the tutorial and tutorial-building node types listed, including the
        /// destroyed tutorial variants.
        /// </summary>
        public bool GetIsPartOfIntroMission () {
            if ( Metadata == null || Metadata.DungeonNode == null ) return false;
            switch ( this.Metadata.DungeonNode.NodeType ) {
                case DungeonNodeType.GroundLevelTutorial1:
                case DungeonNodeType.GroundLevelTutorial2:
                case DungeonNodeType.GroundLevelTutorial3:
                case DungeonNodeType.InteriorAtriumTutorialBuildingA:
                case DungeonNodeType.InteriorLivingRoom1TutorialBuildingA:
                case DungeonNodeType.InteriorLivingRoom2TutorialBuildingA:
                case DungeonNodeType.InteriorLivingRoom3TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom1TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom2TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom3TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom4TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom5TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom6TutorialBuildingA:
                case DungeonNodeType.GroundLevelTutorial4:
                case DungeonNodeType.GroundLevelTutorial5:
                case DungeonNodeType.GroundLevelTutorial6:
                case DungeonNodeType.GroundLevelTutorial7:
                case DungeonNodeType.UndergroundTutorial1:
                case DungeonNodeType.UndergroundTutorial2:
                case DungeonNodeType.UndergroundTutorial3:
                case DungeonNodeType.UndergroundTutorial4:
                case DungeonNodeType.UndergroundTutorial5:
                case DungeonNodeType.UndergroundTutorial6:
                case DungeonNodeType.UndergroundTutorial7:
                case DungeonNodeType.UndergroundTutorial5Destroyed:
                case DungeonNodeType.GroundLevelTutorial7Destroyed:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The intro-mission check comes first, so it applies even before the node is checked for
        /// null. After that, settlement nodes and nodes with a stash also return true.
        /// </summary>
        public bool GetIsSettlementOrStashRoomOrIsPartOfIntroMission () {
            if ( GetIsPartOfIntroMission() ) return true;
            if ( Metadata == null || Metadata.DungeonNode == null ) return false;
            switch ( this.Metadata.DungeonNode.NodeType ) {
                case DungeonNodeType.GroundLevelSettlement:
                    return true;
            }
            if ( this.Metadata.DungeonNode.HasStash ) return true;
            return false;
        }

        /// <summary>
        /// Four graded levels, from None (0) through Lesser and More to Most.
        /// </summary>
        private enum MinimapPixelBlockedType {
            None = 0,
            Lesser,
            More,
            Most
        }
}
