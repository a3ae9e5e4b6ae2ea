/*
 * Keeps a region's chunk and dungeon metadata lists and moves them through serialization.
 * SerializeTo writes version 52, then the chunk records, then the dungeon records, first pruning
 * finished mission dungeons when saving to disk. DeserializeFrom reads the same layout and runs
 * post-load fix-ups, while DeserializeFromNetwork reads it without them. OverwriteWithDataFrom
 * merges a received copy into these lists by ID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// This stores the various metadata that the dungeons use,
/// so that we know what to do for various chunks.  It uses
/// a metadata driven model.
/// </summary>
public class RegionInteriorData {
   /// <summary>
   /// These list references never change; deserialization clears and refills them in place.
   /// </summary>
   public readonly List<ChunkMetadata> ChunkMetadatas = new List<ChunkMetadata>();
   public readonly List<DungeonMetadata> DungeonMetadatas = new List<DungeonMetadata>();

   private RegionInteriorData() { }

   public static RegionInteriorData Create() {
      return new RegionInteriorData();
   }
   /// <summary>
   /// The leading 52 is the version that the deserializers pass to the chunk and dungeon readers,
   /// which use it to skip fields that older data held.
   /// </summary>
   public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork, Region ParentRegion ) {
      //serialization version, DO NOT CHANGE
      Buffer.Add( 52 );

      Buffer.AddDelimiterAnd( this.ChunkMetadatas.Count );
      for ( int i = 0; i < ChunkMetadatas.Count; i++ ) {
         Buffer.AddDelimiter();
         ChunkMetadatas[i].SerializeTo( Buffer );
      }

      // Pruning runs before the dungeon count is written, so the count matches the records that
      // follow; network copies are sent unpruned.
      if ( !IsForSendingOverNetwork )
         this.ClearAnyDungeonsNotFromActiveMission( ParentRegion );
      Buffer.AddDelimiterAnd( this.DungeonMetadatas.Count );
      for ( int i = 0; i < DungeonMetadatas.Count; i++ ) {
         Buffer.AddDelimiter();
         DungeonMetadatas[i].SerializeTo( Buffer );
      }
   }

   /// <summary>
   /// An entity rage-specific function.  If any dungeons are not still
   /// needed this will release them from the list we're serializing, AND
   /// will delete them from memory.
   /// </summary>
   public bool ClearAnyDungeonsNotFromActiveMission( Region ParentRegion ) {
      bool ClearedAny = false;
      // A dungeon is removed only when it belongs to a mission, the mission has flagged it as no
      // longer needed, and no connected player is in that mission's area.
      for ( int i = 0; i < DungeonMetadatas.Count; i++ ) {
         DungeonMetadata DM = DungeonMetadatas[i];
         if ( DM.ParentMissionID == -1 )
            continue; //never nuke non-missions!

         if ( !DM.ParentMissionHasFlaggedThisAsNoLongerNeeded )
            continue;

         if ( Mission.GetAreAnyConnectedPlayersInMissionAreaForMissionID(DM.ParentMissionID ) )
            continue;

         //scan through any non-connected players, and wipe out their saved region
         for (int j = 0; j < World.Instance.AllPlayerAccounts.Count; j++) {
            PlayerAccount PA = World.Instance.AllPlayerAccounts[j];
            if ( PA.IsConnected )
                continue; //skip PlayerAccount for players in the game, because they are probably here

            if ( !Mission.GetIsPlayerInMissionAreaForMissionIDEvenIfNotConnected( PA, DM.ParentMissionID ) )
                continue; //they aren't involved in the mission, skip

            // Offline players still tied to the mission have their saved region, chunk and respawn
            // mission set to -1, so their saved position no longer points into the removed
            // dungeon.
            PA.SavedRegionID = -1; //forget this region!
            PA.SavedChunkID = -1;
            PA.ShouldRespawnInAreaOfMissionID = -1;
         }


         ClearedAny = true;
         DungeonMetadatas.RemoveAt( i );
         // Stepping back after RemoveAt keeps the element that moved into slot i from being
         // skipped.
         i--;
         for ( int j = 0; j < DM.DungeonNodeList.Count; j++ ) {
            DungeonNode dn = DM.DungeonNodeList[j];
            // Deletes each node's chunk file from the parent region's storage.
            Chunk.TryToDeleteFromDisk( dn.ChunkID, ParentRegion );
         }
      }
      return ClearedAny;
   }
   public void AddWarpGateFlags() {
      if ( this.DungeonMetadatas == null )
         return;
      DungeonMetadata DM;
      for ( int i = 0; i < DungeonMetadatas.Count; i++ ) {
         DM = DungeonMetadatas[i];
         DM.AddWarpGateFlags();
      }
   }
   public void AddWarpGateFlagBasedOnType() {
      if ( this.DungeonMetadatas == null )
         return;
      DungeonMetadata DM;
      for ( int i = 0; i < DungeonMetadatas.Count; i++ ) {
         DM = DungeonMetadatas[i];
         for ( int j = 0; j < DM.DungeonNodeList.Count; j++ )
            DM.DungeonNodeList[j].AddWarpGateFlagBasedOnType();
      }
   }
   /// <summary>
   /// Fills an existing object, then lets each dungeon finish its post-load setup with the region.
   /// Warp gate flags are rebuilt per dungeon only for disk data older than version 47, while
   /// type-based node flags are added on every load.
   /// </summary>
   public static void DeserializeFrom( Region R, RegionInteriorData InteriorDataToFill, ZenmevelDeserializationBuffer InputBuffer, bool IsFromNetwork ) {
      int FromRegionSerializationVersion = InputBuffer.ReadInt32();

      DeserializeInner( InteriorDataToFill, InputBuffer, IsFromNetwork, FromRegionSerializationVersion );

      for ( int i = 0; i < InteriorDataToFill.DungeonMetadatas.Count; i++ )
         InteriorDataToFill.DungeonMetadatas[i].ProcessAfterDeserializationLogic( R );
      
      if ( !IsFromNetwork && FromRegionSerializationVersion < 47 ) {
         InteriorDataToFill.AddWarpGateFlags();
      }
      InteriorDataToFill.AddWarpGateFlagBasedOnType();

      // Only disk loads mark the region's interior as already saved.
      if ( !IsFromNetwork )
         R.HasInteriorEverBeenSavedToDisk = true;
   }
   /// <summary>
   /// Builds a fresh object without the post-load steps or the saved-to-disk flag that
   /// DeserializeFrom applies.
   /// </summary>
   public static RegionInteriorData DeserializeFromNetwork( ZenmevelDeserializationBuffer InputBuffer ) {
      int FromRegionSerializationVersion = InputBuffer.ReadInt32();
      RegionInteriorData Data = Create();

      DeserializeInner( Data, InputBuffer, true, FromRegionSerializationVersion );
      return Data;
   }
   private static void DeserializeInner( RegionInteriorData InteriorDataToFill, ZenmevelDeserializationBuffer InputBuffer, bool IsFromNetwork, int FromRegionSerializationVersion ) {
      // Clearing first lets the same object be refilled without keeping stale records.
      InteriorDataToFill.ChunkMetadatas.Clear();
      int ChunkMetadatasCount = InputBuffer.ReadInt32();
      for ( int i = 0; i < ChunkMetadatasCount; i++ ) {
         InteriorDataToFill.ChunkMetadatas.Add( ChunkMetadata.DeserializeFrom( InputBuffer, FromRegionSerializationVersion ) );
      }

      InteriorDataToFill.DungeonMetadatas.Clear();
      // The same counter variable is reused here for the dungeon count.
      ChunkMetadatasCount = InputBuffer.ReadInt32();
      for ( int i = 0; i < ChunkMetadatasCount; i++ ) {
         InteriorDataToFill.DungeonMetadatas.Add( DungeonMetadata.DeserializeFrom( InputBuffer, IsFromNetwork, FromRegionSerializationVersion ) );
      }
   }
   /// <summary>
   /// Has some complex matching logic to avoid dupes while updating local data with data from network.
   /// Typically only called when receiving network metadata changes from the server.
   /// </summary>
   public void OverwriteWithDataFrom( RegionInteriorData Other ) {
      // A null update changes nothing.
      if ( Other == null )
         return;
      // Records are matched by ID: a match copies the received fields into the existing record,
      // and an unmatched received record is added as the same object, not a copy.
      for ( int i = 0; i < Other.ChunkMetadatas.Count; i++ ) {
         ChunkMetadata OtherCM = Other.ChunkMetadatas[i];
         bool FoundExistingMatch = false;
         for ( int j = 0; j < ChunkMetadatas.Count; j++ ) {
            ChunkMetadata CM = ChunkMetadatas[j];
            if ( CM.ChunkID == OtherCM.ChunkID ) {
               FoundExistingMatch = true;
               CM.CopyDataFrom( OtherCM );
            }
         }

         if ( !FoundExistingMatch ) {
            this.ChunkMetadatas.Add( OtherCM );
         }
      }

      // Dungeons follow the same rule, matched by DungeonID.
      for ( int i = 0; i < Other.DungeonMetadatas.Count; i++ ) {
         DungeonMetadata OtherDM = Other.DungeonMetadatas[i];
         bool FoundExistingMatch = false;
         for ( int j = 0; j < DungeonMetadatas.Count; j++ ) {
            DungeonMetadata DM = DungeonMetadatas[j];
            if ( DM.DungeonID == OtherDM.DungeonID ) {
               FoundExistingMatch = true;
               DM.CopyDataFrom( OtherDM );
            }
         }

         if ( !FoundExistingMatch ) {
            this.DungeonMetadatas.Add( OtherDM );
         }
      }
   }
}
