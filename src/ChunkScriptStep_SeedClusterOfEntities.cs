/*
 * Chunk-generation step that scatters clusters of entities. ReadFromNode loads the cluster-count,
 * cluster-size and attempt ranges plus optional retry limits from XML attributes. Execute expands
 * the comma-delimited type list into possibilities for the chunk's tier, then picks a centre per
 * cluster. Around that centre it rolls possibilities, filters them by chunk rules and places each
 * survivor inside a box. The Chunk's working lists are shared state, cleared before each placement
 * search and again when the step ends.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class ChunkScriptStep_SeedClusterOfEntities : ChunkScriptStep
{
    private string entityTypesToParse;
    private int MinimumNumberOfClusters, MaximumNumberOfClusters;
    private int MinimumWidthOfCluster, MaximumWidthOfCluster;
    private int MinimumSpawnAttemptCount, MaximumSpawnAttemptCount;
    private List<ChunkScriptEntityPossibility> EntityPossibilities = null;
    /// <summary>
    /// Extra empty slots in the roll range: with 3 possibilities and an added range of 2, any roll
    /// of 3 or more places nothing.
    /// </summary>
    private int RandomMaxRange = 0;
    public int NumberOfTriesIfCollidesPerCluster = 300;
    public int NumberOfTriesIfCollidesPerEntity = 20;
    public int MaxSeedFailuresInARowForEntities = 3;
    public ChunkScriptStep_SeedClusterOfEntities()
    {
    }
    public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
    {
        this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
        this.entityTypesToParse = Node.Attributes["entity_types"].Value;

        XmlAttribute RandomMaxRangeString = Node.Attributes["random_added_range"];
        if (RandomMaxRangeString != null)
            this.RandomMaxRange += Convert.ToInt32(RandomMaxRangeString.Value);

        // These six attributes are required; a missing one makes the indexer return null and the
        // Value read throws.
        this.MinimumNumberOfClusters = Convert.ToInt32(Node.Attributes["minimum_number_of_clusters"].Value);
        this.MaximumNumberOfClusters = Convert.ToInt32(Node.Attributes["maximum_number_of_clusters"].Value);
        this.MinimumWidthOfCluster = Convert.ToInt32(Node.Attributes["minimum_width_of_cluster"].Value);
        this.MaximumWidthOfCluster = Convert.ToInt32(Node.Attributes["maximum_width_of_cluster"].Value);
        this.MinimumSpawnAttemptCount = Convert.ToInt32(Node.Attributes["minimum_spawn_attempt_count_per_cluster"].Value);
        this.MaximumSpawnAttemptCount = Convert.ToInt32(Node.Attributes["maximum_spawn_attempt_count_per_cluster"].Value);

        // The three retry attributes are optional and leave the field defaults when absent.
        XmlAttribute rt = Node.Attributes["number_tries_if_collides_per_cluster"];
        if (rt != null)
            NumberOfTriesIfCollidesPerCluster = Convert.ToInt32(rt.Value);

        rt = Node.Attributes["number_tries_if_collides_per_entity"];
        if (rt != null)
            NumberOfTriesIfCollidesPerEntity = Convert.ToInt32(rt.Value);

        rt = Node.Attributes["max_seed_failures_in_a_row_for_entities"];
        if (rt != null)
            MaxSeedFailuresInARowForEntities = Convert.ToInt32(rt.Value);
    }
    protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
    {
        // Parsed at execution rather than in ReadFromNode because the possibilities depend on the
        // chunk's tier.
        if (this.EntityPossibilities != null && this.EntityPossibilities.Count == 0)
            ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList(entityTypesToParse, this.EntityPossibilities, Chunk.GetEffectiveChunkTier());

        // The roll range is the configured added range plus the possibility count, computed per
        // run.
        int rollRange = RandomMaxRange + this.EntityPossibilities.Count;
        if (this.EntityPossibilities == null || this.EntityPossibilities.Count <= 0)
            return;

        // The cluster count is drawn from the configured range. Each cluster then gets its own box
        // size and attempt count.
        int NumberOfClustersToPlace = Random.Next(this.MinimumNumberOfClusters, this.MaximumNumberOfClusters);
        int chunkWidthInPixels = Chunk.CurrentWidthInPixels;
        int chunkHeightInPixels = Chunk.CurrentHeightInPixels;


        int amountOfFailingSeeds = 0;
        for (int i = 0; i < NumberOfClustersToPlace; i++)
        {
            // Both box dimensions are drawn from the width range and integer-divided by 128, so a
            // draw of 300 gives 2 and anything below 128 gives 0.
            int WorkingWide = Random.Next(this.MinimumWidthOfCluster, this.MaximumWidthOfCluster) / 128;
            int WorkingHigh = Random.Next(this.MinimumWidthOfCluster, this.MaximumWidthOfCluster) / 128;
            int WorkingSpawnAttemptCount = Random.Next(this.MinimumSpawnAttemptCount, this.MaximumSpawnAttemptCount);

            // The first possibility's type is used only to find the cluster centre; the entities
            // themselves come from the rolls below.
            GameEntityType workingEntityType = this.EntityPossibilities[0].DrawTypeOutOfBag(Context, Random);
            ZenmevelPoint ClusterLocation;
            // A positive focal X means an earlier step or cluster set a focal point, so the centre
            // search starts from it.
            if (Context.IntraChunkFocalPoint.X > 0)
                ClusterLocation = Chunk.GetRandomLocationForNewEntityOfType(workingEntityType, FindLocationType.NonBossORNPC, Context.IntraChunkFocalPoint, CollisionFlags.None, PlayerCollisionType.None, NumberOfTriesIfCollidesPerCluster, true, SortMethod.Random, Override.None, Random);
            else ClusterLocation = Chunk.GetRandomLocationForNewEntityOfType(workingEntityType, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, NumberOfTriesIfCollidesPerCluster, true, SortMethod.Random, Override.None, Random);
            // A failed centre search skips only this cluster and leaves the failure counter
            // untouched.
            if (ClusterLocation.X <= 0)
                continue; //couldn't find a home FOR THIS CLUSTER

            // The first cluster that finds a centre becomes the focal point for later work sharing
            // this Context.
            if (Context.ShouldSetIntraChunkFocalPoint)
            {
                Context.IntraChunkFocalPoint = ClusterLocation;
                Context.ShouldSetIntraChunkFocalPoint = false;
            }

            // Consecutive failures are counted per cluster.
            amountOfFailingSeeds = 0;
            for (int j = 0; j < WorkingSpawnAttemptCount; j++)
            {
                int entityChance = Random.Next(0, rollRange);
                // Rolls past the list are the deliberate empty slots from RandomMaxRange.
                if (entityChance >= EntityPossibilities.Count)
                    continue;

                GameEntityType workingEntityInClusterType = this.EntityPossibilities[entityChance].DrawTypeOutOfBag(Context, Random);
                if (workingEntityInClusterType == GameEntityType.None)
                    continue;

                GameEntityTypeData EntityTypeData = GameEntityTypeData.Lookup[(int)workingEntityInClusterType];
                // An actor with a MonsterScale, or a static object whose touch applies an ability,
                // is skipped when the chunk should not seed enemies.
                if (!((EntityTypeData.ActorSubData == null || EntityTypeData.ActorSubData.MonsterScale == MonsterScale.None) && (EntityTypeData.StaticObjectSubData == null || EntityTypeData.StaticObjectSubData.TouchingPlayersUseThisOnThemselves == AbilityType.None))) 
                    if (!Chunk.GetShouldSeedEnemiesInChunk())
                        continue;

                // Static objects not allowed in smallish chunks are skipped unless the chunk
                // permits them.
                if (EntityTypeData.StaticObjectSubData != null && !EntityTypeData.StaticObjectSubData.MayBeSeededInSmallishChunks && !Chunk.GetMaySeedEntitiesThatMayNotBeSeededInSmallishChunks())
                    continue;

                // Entities drawn at or beyond DeepBackground1 in enum order are kept out of
                // mission staging-area nodes.
                if(EntityTypeData.EntityDrawDepth >= GameEntityDepth.DeepBackground1 && Chunk.Metadata != null && Chunk.Metadata.DungeonNode.GetIsMissionStagingAreaNode())
                    continue;

                // Refilled per placement with seed-ready tiles for this type's seeding type,
                // bounded by the cluster box around the centre, before the location search below.
                Chunk.ClearAllWorkingLists();
                Chunk.FillBoundedSeedReadyTilesNearFocalPoint(ClusterLocation, EntityTypeData.CollisionProfile.SeedingType, WorkingWide, WorkingHigh);

                ZenmevelPoint workingEntityInClusterLocation = Chunk.GetRandomLocationForNewEntityOfType(workingEntityInClusterType, FindLocationType.NonBossORNPC, CollisionFlags.None, PlayerCollisionType.None, NumberOfTriesIfCollidesPerEntity, true, SortMethod.Random, Override.None, Random);
                // Skipped rolls above do not touch the counter; only failed searches do. With the
                // default of 3, the fourth failure in a row ends this cluster, and any success
                // resets the count.
                if (workingEntityInClusterLocation.X < 0)
                {
                    amountOfFailingSeeds++;
                    if (amountOfFailingSeeds > MaxSeedFailuresInARowForEntities)
                        break;

                    continue;
                }
                else amountOfFailingSeeds = 0;

                GameEntity newEntity = Chunk.ResultGenerationOnly_AddNewEntity(workingEntityInClusterType, workingEntityInClusterLocation, 1f, Random);
            }
        }
        
        // Clearing again leaves no cluster tiles in the Chunk's lists for later steps.
        Chunk.ClearAllWorkingLists();
    }
}
