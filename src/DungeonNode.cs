/*
 * Models one node of a dungeon graph: a chunk with a type, a floor, a parent, sub-chunks and side
 * links. Nodes are made through CreateInitial or DeserializeFrom, and
 * ProcessAfterDeserializationLogic must run for each node once every node of the dungeon exists,
 * because parent, sub-chunk and side-link references are stored only as node IDs. For drawing the
 * map, CalculateWidthAndHeight sizes the tree and then CalculatePositionRelativeToParent places
 * it, both laid out by the dungeon's ParentDirection. The scouting methods and
 * CheckIfCurrentDungeonNodeTypeNeedsToChange change shared state on sibling nodes in
 * Dungeon.DungeonNodeList, and type changes mark the region for saving.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Zenmevel.Universal;

/// <summary>
/// A node's identity is NodeID. The tree is held both ways, as ParentNode on the child and
/// SubChunks on the parent, and the two must be kept in step by whoever links nodes. Side links are
/// likewise held as SideLinksFrom on one node and SideLinksTo on the other.
/// </summary>
public class DungeonNode
{
    public const int DefaultWidthNonGame = 25; //from size of the DungeonMap
    public const int DefaultHeightNonGame = 15; //from size of the DungeonMap
    public const int DefaultWidthInGame = 8; //as big as the screen currently allows, empirically for us right now
    public const int DefaultHeightInGame = 15; //as big as the screen currently allows, empirically at us right now
    public DungeonNodeType NodeType;
    public DungeonNode ParentNode; //can only be one parent node per
    public DungeonMetadata Dungeon; //the parent
    public int DrawX; //X coordinate on the drawing grid
    public int DrawY;//Y coordinate on the drawing grid

    /// <summary>
    /// Counts this node plus each ancestor reached by walking up while the parent is on the same
    /// Floor as this node. Example: parent and grandparent on this floor and great-grandparent on
    /// another floor gives 1 + 2 = 3. The walk stops at the first ancestor on a different floor,
    /// even if nodes further up are back on this floor.
    /// </summary>
    public int DepthOnThisFloor
    {
        get
        {
            int Result = 1;
            for ( DungeonNode NextNode = this; NextNode.ParentNode != null && NextNode.ParentNode.Floor == this.Floor; NextNode = NextNode.ParentNode )
                Result++;
            return Result;
        }
    }

    public bool IsExitChunk
    {
        get
        {
            // The main exit is whichever node sits at index 0 of the dungeon's node list. Any node
            // with a positive ExtraExitIndex is also an exit. An empty list is checked first, so
            // the index is never read out of range.
            return ( Dungeon.DungeonNodeList.Count > 0 && Dungeon.DungeonNodeList[0] == this ) || ExtraExitIndex > 0;
        }
    }

    /// <summary>
    /// Covers more types than GetIsLivingBossNode: GroundLevelTutorial7 and UndergroundTutorial5
    /// count here but not there.
    /// </summary>
    public bool IsBossChunk
    {
        get
        {
            switch ( NodeType )
            {
                case DungeonNodeType.GroundLevelOutdoorBoss:
                case DungeonNodeType.UndergroundBoss:
                case DungeonNodeType.InteriorGeneralBoss:
                case DungeonNodeType.InteriorLieutenantBoss:
                case DungeonNodeType.InteriorOverlordBoss:

                case DungeonNodeType.GroundLevelTutorial7:
                case DungeonNodeType.UndergroundTutorial5:

                case DungeonNodeType.InteriorStealthBoss:
                case DungeonNodeType.UndergroundStealthBoss:
                case DungeonNodeType.UndergroundBossGangChamber:
                case DungeonNodeType.InteriorBossGangRoom:
                case DungeonNodeType.UndergroundUmbraVortexChamber:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Covers more types than GetIsDeadBossNode: the two destroyed tutorial types count here but
    /// not there.
    /// </summary>
    public bool IsFormerBossChunk
    {
        get
        {
            switch ( NodeType )
            {
                case DungeonNodeType.GroundLevelOutdoorDestroyedBoss:
                case DungeonNodeType.UndergroundDestroyedBoss:
                case DungeonNodeType.InteriorGeneralDestroyedBoss:
                case DungeonNodeType.InteriorLieutenantDestroyedBoss:
                case DungeonNodeType.InteriorOverlordDestroyedBoss:

                case DungeonNodeType.UndergroundTutorial5Destroyed:
                case DungeonNodeType.GroundLevelTutorial7Destroyed:
                    return true;
            }
            return false;
        }
    }

    public bool IsBossBuffChunk
    {
        get
        {
            switch ( NodeType )
            {
                case DungeonNodeType.UndergroundBossBuff:
                    return true;
            }
            return false;
        }
    }

    public bool IsTreasureChunk
    {
        get
        {
            switch ( NodeType )
            {
                case DungeonNodeType.UndergroundGemVein:
                case DungeonNodeType.UndergroundNeutralIlariStone:
                    return true;
            }
            return false;
        }
    }

    public bool IsLinkToSubDungeon
    {
        get
        {
            switch ( NodeType )
            {
                case DungeonNodeType.GroundLevelLinkToSubDungeon:
                case DungeonNodeType.UndergroundLinkToSubDungeon:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Tests the same three types as GetIsMissionStagingAreaNode.
    /// </summary>
    public bool IsMissionStagingArea
    {
        get
        {
            switch ( NodeType )
            {
                case DungeonNodeType.GroundLevelMissionStagingArea:
                case DungeonNodeType.InteriorMissionStagingArea:
                case DungeonNodeType.UndergroundMissionStagingArea:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Counts both destroyed tutorial types and InteriorWarpGate as tutorial chunks.
    /// </summary>
    public bool IsTutorialChunk
    {
        get
        {
            switch ( NodeType )
            {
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
                case DungeonNodeType.InteriorWarpGate:
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Only ever sets HasWarpGate to true. It never clears the flag, so calling it again after the
    /// type changes leaves an earlier true in place.
    /// </summary>
    public void AddWarpGateFlagBasedOnType()
    {
        if ( Dungeon.ParentMissionID >= 0 ) return; //mission dungeons no longer have warp gates, because they're dealt with specially
        switch ( NodeType )
        {
            case DungeonNodeType.GroundLevelOutdoorBoss:
            case DungeonNodeType.GroundLevelOutdoorDestroyedBoss:
            case DungeonNodeType.GroundLevelSecretMissionEntrance:
            case DungeonNodeType.GroundLevelLinkToSubDungeon:

            case DungeonNodeType.InteriorSecretMissionEntrance:
            case DungeonNodeType.UndergroundSecretMissionEntrance:

            case DungeonNodeType.UndergroundBoss:
            case DungeonNodeType.InteriorMysteryPuzzleRoomIncomplete:
            case DungeonNodeType.InteriorMysteryPuzzleRoomComplete:
            case DungeonNodeType.InteriorMysteryPuzzleRoomEmpty:
            case DungeonNodeType.InteriorRescueMissionEntrance:
            case DungeonNodeType.InteriorFormerRescueMissionEntrance:
            case DungeonNodeType.UndergroundRescueMissionEntrance:
            case DungeonNodeType.UndergroundFormerRescueMissionEntrance:
                HasWarpGate = true;
                break;
        }
    }

    /// <summary>
    /// CreateInitial takes this from the dungeon's NextNodeID counter, and
    /// ProcessAfterDeserializationLogic and CopyDataFrom match nodes by it.
    /// </summary>
    public int NodeID = 0; //should be globally unique
    public int Floor = 0; //0 at top
    public int TilesetIndex = 0; //the specific, random tileset variation for this node
    public bool HasBeenDestroyed = false;
    public bool HasStash = false;
    public bool HasWarpGate = false;
    /// <summary>
    /// -1 means no chunk is bound. GetHasEverBeenGenerated and ProcessAfterDeserializationLogic
    /// skip the chunk lookup in that case.
    /// </summary>
    public int ChunkID = -1;
    public int ExtraExitIndex = 0; //0 if no extra exits
    public bool HasBeenScouted = false;
    /// <summary>
    /// IDs of sub-dungeons, not nodes. CopyDataFrom merges these as a set union.
    /// </summary>
    public List<int> SubDungeonIDs = new List<int>();
    /// <summary>
    /// Only SideLinksFrom is serialized. SideLinksTo on the other node is rebuilt as its inverse in
    /// ProcessAfterDeserializationLogic.
    /// </summary>
    public List<DungeonNode> SideLinksFrom = new List<DungeonNode>(); //Other dungeon nodes
    public List<DungeonNode> SideLinksTo = new List<DungeonNode>(); //Other dungeon nodes

    public int DrawWidth = DefaultWidthNonGame; //default cell width based on tileset
    public int DrawHeight = DefaultHeightNonGame;//default cell height based on tileset
    public List<DungeonNode> SubChunks = new List<DungeonNode>(); //can have any number, basically fractal
    public int DistanceFromDungeonExterior = -1; //1 for the dungeon exit, 2 for the chunks leading to the exit, 3 for the chunks leading to those, etc.
    public bool CanHaveSubChunks = true;
    /// <summary>
    /// Cleared for every node at the start of MarkAsScoutedOutToDistance.
    /// MarkAsScoutedOutToDistanceInternal returns false straight away when it is true.
    /// </summary>
    public bool HasScoutingBeenCheckedThisPass = false;

    /// <summary>
    /// Holds the parent's NodeID as read by DeserializeFrom, with -1 for a root, until
    /// ProcessAfterDeserializationLogic can look the node up.
    /// </summary>
    private int deserialized_ParentNodeIDToLinkTo = -1; //will be processed after the whole dungeon deserializes
    /// <summary>
    /// Stays null when zero side links were read, and ProcessAfterDeserializationLogic skips it in
    /// that case.
    /// </summary>
    private int[] deserialized_SideLinksFrom = null; //will be processed after the whole dungeon deserializes
    /// <summary>
    /// Private, so every node comes from CreateInitial or DeserializeFrom.
    /// </summary>
    private DungeonNode() { } //not viable to call externally; we always want you to use the static creation methods

    /// <summary>
    /// Binds the node to its dungeon and takes the next ID. It does not set a parent, a floor or a
    /// chunk.
    /// </summary>
    public static DungeonNode CreateInitial( DungeonMetadata CurrentDungeon, DungeonNodeType NodeType )
    {
        DungeonNode Result = new DungeonNode();
        Result.Dungeon = CurrentDungeon;
        Result.NodeType = NodeType;
        // Post-increment: with the counter at 7 the node gets ID 7 and the counter moves to 8, so
        // IDs stay unique within that creation data.
        Result.NodeID = CurrentDungeon.CreationData.NextNodeID++;
        return Result;
    }

    /// <summary>
    /// Treats the list as if every non-destroyed node came first, in list order, followed by every
    /// destroyed node. Example: [A destroyed, B, C] gives index 0 = B, 1 = C, 2 = A. GetIndexOfNode
    /// uses the same ordering, so the two are inverses of each other.
    /// </summary>
    public static DungeonNode GetNodeAtIndex( List<DungeonNode> Nodes, int Index )
    {
        //note that destroyed ones have to go last; this just avoids an edge case in dungeon chunk destruction that
        //would only pop up in incredibly rare circumstances, and I don't want to take the scary penalty of an
        //interstitial list or something of that nature
        int CurrentIndex = 0;
        DungeonNode Node;
        for ( int i = 0; i < Nodes.Count; i++ )
        {
            Node = Nodes[i];
            // First pass: only live nodes take indices.
            if ( Node.HasBeenDestroyed ) continue;

            if ( Index == CurrentIndex ) return Node;

            CurrentIndex++;
        }
        // Second pass: destroyed nodes continue the numbering where the live ones ended.
        for ( int i = 0; i < Nodes.Count; i++ )
        {
            Node = Nodes[i];
            if ( !Node.HasBeenDestroyed ) continue;

            if ( Index == CurrentIndex ) return Node;

            CurrentIndex++;
        }

        // Reached for a negative Index or one at or past Nodes.Count.
        return null;
    }

    /// <summary>
    /// Returns the position under GetNodeAtIndex's ordering of live nodes first, then destroyed
    /// ones.
    /// </summary>
    public static int GetIndexOfNode( List<DungeonNode> Nodes, DungeonNode NodeToFind )
    {
        int CurrentIndex = 0;
        DungeonNode Node;
        for ( int i = 0; i < Nodes.Count; i++ )
        {
            Node = Nodes[i];
            if ( Node.HasBeenDestroyed ) continue;

            if ( Node == NodeToFind ) return CurrentIndex;

            CurrentIndex++;
        }
        for ( int i = 0; i < Nodes.Count; i++ )
        {
            Node = Nodes[i];
            if ( !Node.HasBeenDestroyed ) continue;

            if ( Node == NodeToFind ) return CurrentIndex;

            CurrentIndex++;
        }

        // An absent node also yields 0, the same value as the first position.
        return 0;
    }

    /// <summary>
    /// Sizes the tree bottom-up. Each sub-chunk is sized first, then its size plus a 2-cell gap
    /// between siblings is summed along the axis set by ParentDirection. The sum replaces this
    /// node's size only when it is larger. Example, North with two sub-chunks 25 wide: 25 + 2 + 25
    /// = 52, which beats the default 25, so DrawWidth becomes 52.
    /// </summary>
    public void CalculateWidthAndHeight( DungeonMetadata CurrentDungeon, bool UseIngameStyle )
    {
        int XFromSubChunks = 0;
        int YFromSubChunks = 0;
        int TotalXFromSubChunks = 0;
        int TotalYFromSubChunks = 0;

        for ( int i = 0; i < SubChunks.Count; i++ )
        {
            DungeonNode Node = SubChunks[i];
            // Recursing before reading Node.DrawWidth/DrawHeight ensures the child's own
            // sub-chunks are already included in its size.
            Node.CalculateWidthAndHeight( CurrentDungeon, UseIngameStyle );
            // North and South sum child widths, both ending up compared against DrawWidth. West
            // and East sum child heights, both compared against DrawHeight. The "+= 2" runs only
            // after the first child, so n children add 2 * (n - 1) of gaps.
            switch ( CurrentDungeon.ParentDirection )
            {
                case FourDirection.North:
                    if ( XFromSubChunks > 0 ) XFromSubChunks += 2;
                    XFromSubChunks += Node.DrawWidth;
                    break;
                case FourDirection.South:
                    if ( YFromSubChunks > 0 ) YFromSubChunks += 2;
                    YFromSubChunks += Node.DrawWidth;
                    break;
                case FourDirection.West:
                    if ( TotalXFromSubChunks > 0 ) TotalXFromSubChunks += 2;
                    TotalXFromSubChunks += Node.DrawHeight;
                    break;
                case FourDirection.East:
                    if ( TotalYFromSubChunks > 0 ) TotalYFromSubChunks += 2;
                    TotalYFromSubChunks += Node.DrawHeight;
                    break;
            }
        }

        if ( XFromSubChunks > DrawWidth )
            DrawWidth = XFromSubChunks;
        if ( YFromSubChunks > DrawWidth )
            DrawWidth = YFromSubChunks;

        // Exit padding is added after the width growth from sub-chunks but before the height
        // growth. For West/East, a larger summed child height can still replace the padded
        // DrawHeight.
        if ( this.IsExitChunk && !UseIngameStyle )
        {
            switch ( CurrentDungeon.ParentDirection )
            {
                case FourDirection.North:
                case FourDirection.South:
                    this.DrawHeight += 15; //so it reads better
                    break;
                case FourDirection.East:
                case FourDirection.West:
                    this.DrawWidth += 15; //so it reads better
                    break;
            }
        }

        if ( TotalXFromSubChunks > DrawHeight )
            DrawHeight = TotalXFromSubChunks;
        if ( TotalYFromSubChunks > DrawHeight )
            DrawHeight = TotalYFromSubChunks;
    }

    /// <summary>
    /// Must run after CalculateWidthAndHeight, since child offsets use the sizes it set. It places
    /// this node at the given point, widens the dungeon's bounding box and then recurses so each
    /// child places its own sub-tree.
    /// </summary>
    public void CalculatePositionRelativeToParent( DungeonMetadata Dungeon, int ParentXAndOffset, int ParentYAndOffset )
    {
        DrawX = ParentXAndOffset;
        DrawY = ParentYAndOffset;

        //now record the min and max region coordinate
        if ( Dungeon.MinX > DrawX ) Dungeon.MinX = DrawX;
        if ( Dungeon.MinY > DrawY ) Dungeon.MinY = DrawY;
        // Bounds only ever grow. Max uses the far edge (DrawX + DrawWidth), so the box covers the
        // whole cell and not just its corner.
        if ( Dungeon.MaxX < DrawX + DrawWidth ) Dungeon.MaxX = DrawX + DrawWidth;
        if ( Dungeon.MaxY < DrawY + DrawHeight ) Dungeon.MaxY = DrawY + DrawHeight;

        //now, go do the child objects
        DungeonNode Node = null;
        int NodeXOffset = 0;
        int NodeYOffset = 0;
        int NodeXOffsetInverted = 0;
        int NodeYOffsetInverted = 0;
        // Each direction keeps its own running offset, so siblings line up side by side with a
        // 2-cell gap. Example, North, parent at (0,0) with height 15 and children 25 wide: the
        // first child goes at (0,17) and the second at (27,17).
        for ( int i = 0; i < SubChunks.Count; i++ )
        {
            Node = SubChunks[i];

            switch ( Dungeon.ParentDirection )
            {
                case FourDirection.North:
                    // North: children go below the parent, laid left to right.
                    Node.CalculatePositionRelativeToParent( Dungeon, DrawX + NodeXOffset, DrawY + this.DrawHeight + 2 );
                    NodeXOffset += Node.DrawWidth + 2;
                    break;
                case FourDirection.South:
                    // South: children go above the parent, each shifted up by its own height plus
                    // the gap.
                    Node.CalculatePositionRelativeToParent( Dungeon, DrawX + NodeYOffset, DrawY - Node.DrawHeight - 2 );
                    NodeYOffset += Node.DrawWidth + 2;
                    break;
                case FourDirection.West:
                    // West: children go to the right of the parent, stacked downward.
                    Node.CalculatePositionRelativeToParent( Dungeon, DrawX + this.DrawWidth + 2, DrawY + NodeXOffsetInverted );
                    NodeXOffsetInverted += Node.DrawHeight + 2;
                    break;
                case FourDirection.East:
                    // East: children go to the left of the parent, each shifted left by its own
                    // width plus the gap, and stacked downward.
                    Node.CalculatePositionRelativeToParent( Dungeon, DrawX - Node.DrawWidth - 2, DrawY + NodeYOffsetInverted );
                    NodeYOffsetInverted += Node.DrawHeight + 2;
                    break;
            }
        }
    }

    /// <summary>
    /// Breaks the link on both sides, so both lists stay in step. List.Remove drops only the first
    /// match, so if a node was added twice one copy remains.
    /// </summary>
    public void RemoveSideLinkFrom( DungeonNode OtherNode )
    {
        //removes OtherNode from our SideLinksFrom, and us from its SideLinksTo
        //readably:
        //
        //BossBuffRoom.RemoveSideLinkFrom( OtherChunkTryingToConnectIntoIt );

        if ( SideLinksFrom.Contains( OtherNode ) )
            SideLinksFrom.Remove( OtherNode );

        // The Contains checks make this a no-op when the link does not exist on either side.
        if ( OtherNode.SideLinksTo.Contains( this ) )
            OtherNode.SideLinksTo.Remove( this );
    }

    /// <summary>
    /// Marks nodes within Distance parent or sub-chunk steps of this node as scouted. It then
    /// repeats sweeps over the whole node list until a full sweep changes nothing. Each sweep marks
    /// an unscouted destroyed node whose parent is both scouted and destroyed, so a chain of
    /// destroyed children gets scouted one level per sweep.
    /// </summary>
    public bool MarkAsScoutedOutToDistance( int Distance )
    {
        //reset the "cycle check" variable we use to avoid infinite loops
        for ( int i = 0; i < Dungeon.DungeonNodeList.Count; i++ )
            Dungeon.DungeonNodeList[i].HasScoutingBeenCheckedThisPass = false;

        // The returned flag reflects only this walk. Nodes marked by the extra sweeps below do not
        // change it.
        bool SomethingWasScouted = MarkAsScoutedOutToDistanceInternal( Distance );

        //now, go around a few more times to see if anything destroyed child chunks also got parent chunks to which
        //they failed to attach
        bool SomethingWasScoutedOnAdditionalPass;
        do
        {
            SomethingWasScoutedOnAdditionalPass = false;

            for ( int i = 0; i < Dungeon.DungeonNodeList.Count; i++ )
            {
                DungeonNode Node = Dungeon.DungeonNodeList[i];

                // All five conditions must hold for a node to be marked in a sweep.
                if ( Node.HasBeenScouted ) continue;
                if ( !Node.HasBeenDestroyed ) continue;
                if ( Node.ParentNode == null ) continue;
                if ( !Node.ParentNode.HasBeenScouted ) continue; //only destroyed nodes whose parent is scouted and destroyed
                if ( !Node.ParentNode.HasBeenDestroyed ) continue;

                SomethingWasScoutedOnAdditionalPass = true;
                Node.HasBeenScouted = true;
            }

        } while ( SomethingWasScoutedOnAdditionalPass );

        return SomethingWasScouted;
    }
    /// <summary>
    /// Returns true when this node or anything reached from it went from unscouted to scouted,
    /// despite the variable's name. With Distance 0 only this node is marked. With Distance 1, the
    /// parent and sub-chunks are also passed 0.
    /// </summary>
    private bool MarkAsScoutedOutToDistanceInternal( int Distance )
    {
        // The flag is checked here but not set in this method.
        if ( this.HasScoutingBeenCheckedThisPass ) return false;

        bool NothingEverChanged = false;

        if ( !HasBeenScouted )
        {
            //if the node wasn't scouted, mark it scouted...
            HasBeenScouted = true;
            NothingEverChanged = true;
        }
        if ( Distance > 0 ) //only process the sub stuff if we're not at the end of things
        {
            // Recursion goes back through the public method, so each step clears the check flag on
            // every node and runs its own extra sweeps.
            if ( ParentNode != null && ParentNode.MarkAsScoutedOutToDistance( Distance - 1 ) ) NothingEverChanged = true;
            if ( this.SubChunks != null )
                for ( int i = 0; i < SubChunks.Count; i++ )
                {
                    if ( SubChunks[i].MarkAsScoutedOutToDistance( Distance - 1 ) ) NothingEverChanged = true;
                }
        }

        return NothingEverChanged;
    }

    /// <summary>
    /// Compares by NodeID rather than by reference. A separate object carrying the same ID, as
    /// handled in CopyDataFrom, still counts as present.
    /// </summary>
    public bool GetDoesNodeHaveSubChunkWithID( int NodeID )
    {
        DungeonNode Node;
        for ( int i = 0; i < this.SubChunks.Count; i++ )
        {
            Node = this.SubChunks[i];
            if ( Node.NodeID == NodeID ) return true;
        }
        return false;
    }
    public bool GetDoesNodeHaveSideLinkFromID( int NodeID )
    {
        DungeonNode Node;
        for ( int i = 0; i < this.SideLinksFrom.Count; i++ )
        {
            Node = this.SideLinksFrom[i];
            if ( Node.NodeID == NodeID ) return true;
        }
        return false;
    }
    public bool GetDoesNodeHaveSideLinkToID( int NodeID )
    {
        DungeonNode Node;
        for ( int i = 0; i < this.SideLinksTo.Count; i++ )
        {
            Node = this.SideLinksTo[i];
            if ( Node.NodeID == NodeID ) return true;
        }
        return false;
    }

    /// <summary>
    /// The living and dead lists are disjoint, so this is true for any of the fifteen boss types,
    /// tutorials excluded.
    /// </summary>
    public bool GetIsLivingOrDeadBossNode()
    {
        return GetIsLivingBossNode() || GetIsDeadBossNode();
    }
    public bool GetIsLivingBossNode()
    {
        switch ( NodeType )
        {
            case DungeonNodeType.GroundLevelOutdoorBoss:
            case DungeonNodeType.UndergroundBoss:
            case DungeonNodeType.InteriorGeneralBoss:
            case DungeonNodeType.InteriorLieutenantBoss:
            case DungeonNodeType.InteriorOverlordBoss:
            
            case DungeonNodeType.InteriorStealthBoss:
            case DungeonNodeType.UndergroundStealthBoss:
            case DungeonNodeType.UndergroundBossGangChamber:
            case DungeonNodeType.InteriorBossGangRoom:
            case DungeonNodeType.UndergroundUmbraVortexChamber:
                return true;
        }
        return false;
    }

    public bool GetIsDeadBossNode()
    {
        switch ( NodeType )
        {
            case DungeonNodeType.GroundLevelOutdoorDestroyedBoss:
            case DungeonNodeType.UndergroundDestroyedBoss:
            case DungeonNodeType.InteriorGeneralDestroyedBoss:
            case DungeonNodeType.InteriorLieutenantDestroyedBoss:
            case DungeonNodeType.InteriorOverlordDestroyedBoss:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Maps the tutorial building's rooms to the ordinary room type they stand in for. Every other
    /// type maps to itself.
    /// </summary>
    public DungeonNodeType EffectiveNodeTypeForRestrictions
    {
        get
        {
            switch ( this.NodeType )
            {
                case DungeonNodeType.InteriorAtriumTutorialBuildingA:
                    return DungeonNodeType.InteriorAtrium;
                case DungeonNodeType.InteriorLivingRoom1TutorialBuildingA:
                case DungeonNodeType.InteriorLivingRoom2TutorialBuildingA:
                case DungeonNodeType.InteriorLivingRoom3TutorialBuildingA:
                    return DungeonNodeType.InteriorLivingRoom;
                case DungeonNodeType.InteriorBedroom1TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom2TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom3TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom4TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom5TutorialBuildingA:
                case DungeonNodeType.InteriorBedroom6TutorialBuildingA:
                    return DungeonNodeType.InteriorMasterBedroom;
                default:
                    return this.NodeType;
            }
        }
    }

    /// <summary>
    /// Moves the node to its follow-on type once its chunk C shows the goal is met: a boss gone,
    /// switches all thrown, a vein mined. Locked rooms instead depend on the dungeon as a whole. C
    /// may be null, and then every chunk-based case is skipped and only the dungeon-wide lookups
    /// can change the type. R must be non-null whenever a change happens or the node has a stash,
    /// because it is marked for saving in those cases.
    /// </summary>
    public void CheckIfCurrentDungeonNodeTypeNeedsToChange( Region R, Chunk C )
    {
        // Compared with the type after the switch to decide whether saving and a map refresh are
        // needed.
        DungeonNodeType NodeTypeBefore = this.NodeType;

        switch ( this.NodeType )
        {
            case DungeonNodeType.InteriorMysteryPuzzleRoomIncomplete:
                if ( C != null )
                {
                    // The clue list is recalculated before it is read on the next line, so its
                    // count reflects current state.
                    Mystery.CalculateWorkingAvailableCluesToUnlock( false );
                    if ( !C.CalculateIsAtLeastOnePuzzlePlanetInChunk() /*some puzzles have no planets*/ || Mystery.WorkingAvailableCluesToUnlock.Count == 0 )
                        this.NodeType = DungeonNodeType.InteriorMysteryPuzzleRoomEmpty;
                    else
                    {
                        // Multiplayer clients skip this branch, so only non-clients can empty a
                        // room whose puzzle planets all match and queue the FindRandomClueFromRoom
                        // ability for it.
                        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
                        {
                            if ( C.CalculateAreAllPuzzlePlanetsInChunkTheSameType() )
                            {
                                this.NodeType = DungeonNodeType.InteriorMysteryPuzzleRoomEmpty;

                                // The ability is queued with -1 as its first argument and aimed at
                                // this chunk's region and chunk IDs.
                                QueuedAbilityUse Use = QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.FindRandomClueFromRoom ) );
                                Use.TargetRegionID = C.Region.RegionPrimaryKeyID;
                                Use.TargetChunkID = C.ChunkPrimaryKeyID;
                                Game.Instance.QueueAbilityUse( Use );
                            }
                        }
                    }
                }
                break;

            // Each numbered locked room opens, becoming InteriorFormerLockedRoom, once no node of
            // the matching numbered switch-room type is left in the dungeon.
            case DungeonNodeType.InteriorLockedDoorRoom1:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom1, false ) == null ) this.NodeType = DungeonNodeType.InteriorFormerLockedRoom;
                break;
            case DungeonNodeType.InteriorLockedDoorRoom2:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom2, false ) == null ) this.NodeType = DungeonNodeType.InteriorFormerLockedRoom;
                break;
            case DungeonNodeType.InteriorLockedDoorRoom3:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom3, false ) == null ) this.NodeType = DungeonNodeType.InteriorFormerLockedRoom;
                break;
            case DungeonNodeType.InteriorLockedDoorRoom4:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom4, false ) == null ) this.NodeType = DungeonNodeType.InteriorFormerLockedRoom;
                break;
            case DungeonNodeType.InteriorLockedDoorRoom5:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom5, false ) == null ) this.NodeType = DungeonNodeType.InteriorFormerLockedRoom;
                break;
            case DungeonNodeType.InteriorLockedDoorRoom6:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom6, false ) == null ) this.NodeType = DungeonNodeType.InteriorFormerLockedRoom;
                break;

            // Locked stairwells follow the same numbered pairing but turn into a plain
            // InteriorStairwellUp.
            case DungeonNodeType.InteriorLockedStairwellUp1:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom1, false ) == null ) this.NodeType = DungeonNodeType.InteriorStairwellUp;
                break;
            case DungeonNodeType.InteriorLockedStairwellUp2:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom2, false ) == null ) this.NodeType = DungeonNodeType.InteriorStairwellUp;
                break;
            case DungeonNodeType.InteriorLockedStairwellUp3:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom3, false ) == null ) this.NodeType = DungeonNodeType.InteriorStairwellUp;
                break;
            case DungeonNodeType.InteriorLockedStairwellUp4:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom4, false ) == null ) this.NodeType = DungeonNodeType.InteriorStairwellUp;
                break;
            case DungeonNodeType.InteriorLockedStairwellUp5:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom5, false ) == null ) this.NodeType = DungeonNodeType.InteriorStairwellUp;
                break;
            case DungeonNodeType.InteriorLockedStairwellUp6:
                if ( Dungeon.FindFirstNodeByType( DungeonNodeType.InteriorSwitchRoom6, false ) == null ) this.NodeType = DungeonNodeType.InteriorStairwellUp;
                break;

            case DungeonNodeType.InteriorSwitchRoom1:
            case DungeonNodeType.InteriorSwitchRoom2:
            case DungeonNodeType.InteriorSwitchRoom3:
            case DungeonNodeType.InteriorSwitchRoom4:
            case DungeonNodeType.InteriorSwitchRoom5:
            case DungeonNodeType.InteriorSwitchRoom6:
            case DungeonNodeType.InteriorLavaEscapeRoom:
            case DungeonNodeType.InteriorJourneyToPerfection:
            case DungeonNodeType.InteriorScoutEscape:
                if ( C != null && !C.CalculateIsAtLeastOneUnactivatedSwitchInChunk() )
                {
                    // After a switch room turns former, every node is re-checked with a null
                    // chunk. Only the dungeon-wide cases, the locked rooms and stairwells, can
                    // react in that pass, and they now find their switch room gone. A re-checked
                    // node that itself changes hits the same save and refresh logic below.
                    this.NodeType = DungeonNodeType.InteriorFormerSwitchRoom;
                    //AND then we're playing catch up for anything we had to wait on to change...
                    for ( int i = 0; i < Dungeon.DungeonNodeList.Count; i++ )
                        Dungeon.DungeonNodeList[i].CheckIfCurrentDungeonNodeTypeNeedsToChange( R, null );
                }
                break;
            // Underground and ground-level switch types change only themselves. No catch-up pass
            // runs over the dungeon for them.
            case DungeonNodeType.UndergroundLavaEscapeChamber:
            case DungeonNodeType.UndergroundJourneyToPerfection:
            case DungeonNodeType.UndergroundScoutEscape:
                if ( C != null && !C.CalculateIsAtLeastOneUnactivatedSwitchInChunk() )
                    this.NodeType = DungeonNodeType.UndergroundFormerSwitchRoom;
                break;
            case DungeonNodeType.GroundLevelJourneyToPerfection:
            case DungeonNodeType.GroundLevelScoutEscape:
                if ( C != null && !C.CalculateIsAtLeastOneUnactivatedSwitchInChunk() )
                    this.NodeType = DungeonNodeType.GroundLevelFormerSwitchArea;
                break;
            // Boss rooms fall to their destroyed type once C holds no boss. Both interior General
            // and Stealth bosses become InteriorGeneralDestroyedBoss.
            case DungeonNodeType.InteriorGeneralBoss:
            case DungeonNodeType.InteriorStealthBoss:
                if ( C != null && !C.CalculateIsAtLeastOneBossInChunk() )
                    this.NodeType = DungeonNodeType.InteriorGeneralDestroyedBoss;
                break;
            case DungeonNodeType.InteriorOverlordBoss:
                if ( C != null && !C.CalculateIsAtLeastOneBossInChunk() )
                    this.NodeType = DungeonNodeType.InteriorOverlordDestroyedBoss;
                break;
            case DungeonNodeType.InteriorLieutenantBoss:
                if ( C != null && !C.CalculateIsAtLeastOneBossInChunk() )
                    this.NodeType = DungeonNodeType.InteriorLieutenantDestroyedBoss;
                break;
            case DungeonNodeType.UndergroundBoss:
            case DungeonNodeType.UndergroundStealthBoss:
            case DungeonNodeType.UndergroundBossGangChamber:
            case DungeonNodeType.UndergroundUmbraVortexChamber:
                if ( C != null && !C.CalculateIsAtLeastOneBossInChunk() )
                    this.NodeType = DungeonNodeType.UndergroundDestroyedBoss;
                break;
            case DungeonNodeType.GroundLevelOutdoorBoss:
                if ( C != null && !C.CalculateIsAtLeastOneBossInChunk() )
                    this.NodeType = DungeonNodeType.GroundLevelOutdoorDestroyedBoss;
                break;
            case DungeonNodeType.GroundLevelTutorial7:
                if ( C != null && !C.CalculateIsAtLeastOneBossInChunk() )
                    this.NodeType = DungeonNodeType.GroundLevelTutorial7Destroyed;
                break;
            case DungeonNodeType.UndergroundTutorial5:
                if ( C != null && !C.CalculateIsAtLeastOneBossInChunk() )
                    this.NodeType = DungeonNodeType.UndergroundTutorial5Destroyed;
                break;
            // A null chunk leaves the vein as it is.
            case DungeonNodeType.UndergroundGemVein:
                if ( C != null && !C.CalculateContainsGemVein() )
                    this.NodeType = DungeonNodeType.UndergroundFormerGemVein;
                break;
            // Unlike the other cases, this one changes when C does contain the thing tested for, a
            // wind shelter.
            case DungeonNodeType.GroundLevelPotentialWindshelter:
                if ( C != null && C.CalculateContainsWindShelter() )
                    this.NodeType = DungeonNodeType.GroundLevelActualWindshelter;
                break;
            // The null checks walk the region, super-region and continent chain first. The
            // entrance becomes former only when the lookup for this chunk's ID is positive.
            case DungeonNodeType.UndergroundRescueMissionEntrance:
                if ( C != null && C.Region != null && C.Region.SuperRegion != null && C.Region.SuperRegion.Continent != null
                    && C.Region.SuperRegion.Continent.WorldSecondOfLastSecretMissionConclusionByChunkID.GetItemForKey( C.ChunkPrimaryKeyID ) > 0 )
                    this.NodeType = DungeonNodeType.UndergroundFormerRescueMissionEntrance;
                break;
            case DungeonNodeType.InteriorRescueMissionEntrance:
                if ( C != null && C.Region != null && C.Region.SuperRegion != null && C.Region.SuperRegion.Continent != null
                    && C.Region.SuperRegion.Continent.WorldSecondOfLastSecretMissionConclusionByChunkID.GetItemForKey( C.ChunkPrimaryKeyID ) > 0 )
                    this.NodeType = DungeonNodeType.InteriorFormerRescueMissionEntrance;
                break;
            case DungeonNodeType.InteriorMissionFinale:
            case DungeonNodeType.InteriorFormerSwitchRoom:
            case DungeonNodeType.InteriorFormerLockedRoom:
            case DungeonNodeType.InteriorGeneralEvilRoom:
            case DungeonNodeType.InteriorGiantEvilRoom:
            case DungeonNodeType.InteriorGeneralMazeRoom:
            // The listed types, like any type without its own case, never change here.
            default: break;
        }

        bool ChangeHappened = NodeTypeBefore != this.NodeType;

        // Only the process that primary-sims the macrogame marks the region and its interior for
        // saving.
        if ( ChangeHappened && World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
        {
            R.MarkAsNeedingToBeSavedToDisk();
            R.MarkInteriorAsNeedingToBeSavedToDisk();
        }

        // The map refresh is skipped on a multiplayer server and during GameStart. Otherwise it
        // happens only when the locally controlled entity is standing in a chunk of this same
        // dungeon.
        if ( ChangeHappened && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart )
        {
            if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null &&
                 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.Metadata.DungeonNode.Dungeon == this.Dungeon )
            {
                DungeonMap.Instance.MapShouldRefreshOnNextDisplay = true;
                RegionMap.Instance.MapShouldRefreshOnNextDisplay = true;
            }
        }

        // A stash node marks its region for saving on every call, changed or not, as long as C's
        // metadata points back to this node.
        if ( this.HasStash && World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess()
            && C != null && C.Metadata != null && C.Metadata.DungeonNode == this )
        {
            R.MarkAsNeedingToBeSavedToDisk();
            R.MarkInteriorAsNeedingToBeSavedToDisk();
        }
    }

    /// <summary>
    /// True only for a ground-level leaf node in a dungeon with a negative ParentMissionTypeID.
    /// </summary>
    public bool GetIsFarthestFromExitToWorldMap()
    {
        return this.Dungeon.IsGroundLevel && this.SubChunks.Count <= 0 && this.Dungeon.ParentMissionTypeID < 0;
    }

    /// <summary>
    /// Any missing link in the chain gives false: no chunk ID, no region, no metadata for the ID,
    /// or metadata never generated.
    /// </summary>
    public bool GetHasEverBeenGenerated( Region R )
    {
        if ( this.ChunkID < 0 ) return false;
        if ( R == null ) return false;

        ChunkMetadata Metadata = R.FindMetadataForChunkID( this.ChunkID );
        if ( Metadata == null || !Metadata.HasChunkEverBeenGenerated ) return false;

        return true;
    }

    public bool GetIsNPCRescueMissionNode()
    {
        switch ( this.NodeType )
        {
            case DungeonNodeType.InteriorNPCRescueMission:
            case DungeonNodeType.UndergroundNPCRescueMission:
                return true;
        }
        return false;
    }

    public bool GetIsMissionStagingAreaNode()
    {
        switch ( this.NodeType )
        {
            case DungeonNodeType.GroundLevelMissionStagingArea:
            case DungeonNodeType.InteriorMissionStagingArea:
            case DungeonNodeType.UndergroundMissionStagingArea:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Also true for every rescue entrance, live or former, through
    /// GetIsOneShotSecretMissionEntranceNode.
    /// </summary>
    public bool GetIsSecretMissionEntranceNode()
    {
        switch ( this.NodeType )
        {
            case DungeonNodeType.GroundLevelSecretMissionEntrance:
            case DungeonNodeType.InteriorSecretMissionEntrance:
            case DungeonNodeType.UndergroundSecretMissionEntrance:
                return true;
            default:
                if ( GetIsOneShotSecretMissionEntranceNode() )
                    return true;
                break;
        }
        return false;
    }
    public bool GetIsOneShotSecretMissionEntranceNode()
    {
        switch ( this.NodeType )
        {
            case DungeonNodeType.InteriorRescueMissionEntrance:
            case DungeonNodeType.InteriorFormerRescueMissionEntrance:
            case DungeonNodeType.UndergroundRescueMissionEntrance:
            case DungeonNodeType.UndergroundFormerRescueMissionEntrance:
                return true;
        }
        return false;
    }
    
    /// <summary>
    /// These are the types that CheckIfCurrentDungeonNodeTypeNeedsToChange moves to a former switch
    /// type once no unactivated switch remains in the chunk.
    /// </summary>
    public bool GetIsSwitchNode()
    {
        switch ( this.NodeType )
        {
            case DungeonNodeType.InteriorSwitchRoom1:
            case DungeonNodeType.InteriorSwitchRoom2:
            case DungeonNodeType.InteriorSwitchRoom3:
            case DungeonNodeType.InteriorSwitchRoom4:
            case DungeonNodeType.InteriorSwitchRoom5:
            case DungeonNodeType.InteriorSwitchRoom6:
            case DungeonNodeType.InteriorLavaEscapeRoom:
            case DungeonNodeType.UndergroundLavaEscapeChamber:
            
            case DungeonNodeType.GroundLevelJourneyToPerfection:
            case DungeonNodeType.InteriorJourneyToPerfection:
            case DungeonNodeType.UndergroundJourneyToPerfection:

            case DungeonNodeType.GroundLevelScoutEscape:
            case DungeonNodeType.InteriorScoutEscape:
            case DungeonNodeType.UndergroundScoutEscape:
                return true;
        }
        return false;
    }
    public bool GetIsFormerSwitchNode()
    {
        switch ( this.NodeType )
        {
            case DungeonNodeType.InteriorFormerSwitchRoom:
            case DungeonNodeType.UndergroundFormerSwitchRoom:
            case DungeonNodeType.GroundLevelFormerSwitchArea:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Exactly the three DraconiteDunk types, one per dungeon layer.
    /// </summary>
    public bool GetIsNodeThatShouldHaveInvincibleMonsterSpawners()
    {
        switch ( this.NodeType )
        {
            case DungeonNodeType.GroundLevelDraconiteDunk:
            case DungeonNodeType.InteriorDraconiteDunk:
            case DungeonNodeType.UndergroundDraconiteDunk:
                return true;
            default: return false;
        }
    }

    /// <summary>
    /// Brings this node's state up to that of another copy with the same NodeID. Scalar fields and
    /// the pending deserialization IDs are overwritten. Sub-chunks and sub-dungeon IDs are merged
    /// and never removed. ParentNode, the side-link lists and the draw fields are left as they are.
    /// </summary>
    public void CopyDataFrom( DungeonNode Other )
    {
        if ( this.NodeID != Other.NodeID ) return; //paranoid safety
        this.CanHaveSubChunks = Other.CanHaveSubChunks;
        this.ChunkID = Other.ChunkID;
        this.deserialized_ParentNodeIDToLinkTo = Other.deserialized_ParentNodeIDToLinkTo;
        this.deserialized_SideLinksFrom = Other.deserialized_SideLinksFrom;
        this.DistanceFromDungeonExterior = Other.DistanceFromDungeonExterior;
        this.ExtraExitIndex = Other.ExtraExitIndex;
        this.Floor = Other.Floor;
        this.HasBeenDestroyed = Other.HasBeenDestroyed;
        this.HasBeenScouted = Other.HasBeenScouted;
        this.HasScoutingBeenCheckedThisPass = Other.HasScoutingBeenCheckedThisPass;
        this.HasStash = Other.HasStash;
        this.HasWarpGate = Other.HasWarpGate;
        this.NodeType = Other.NodeType;

        //for sub-chunks, we check for ones we don't have, and just add the existing ones we have

        DungeonNode OurNode;
        // For each of Other's sub-chunks, reuse this dungeon's node with the same ID when one
        // exists, so there is one object per ID. Only a sub-chunk with an unknown ID is adopted as
        // it stands.
        for ( int i = 0; i < Other.SubChunks.Count; i++ )
        {
            DungeonNode OtherNode = Other.SubChunks[i];
            OurNode = this.Dungeon.FindNodeByID( OtherNode.NodeID );
            // An adopted node is added to the dungeon's node list as well as SubChunks, so later
            // FindNodeByID calls find it.
            if ( OurNode == null )
            {
                //then this is a new one...
                this.Dungeon.DungeonNodeList.Add( OtherNode );
                this.SubChunks.Add( OtherNode );
            }
            else
            {
                //this is an existing one we already have a reference to
                if ( !this.GetDoesNodeHaveSubChunkWithID( OurNode.NodeID ) )
                    this.SubChunks.Add( OurNode );
            }
        }

        // Union of sub-dungeon IDs. Existing ones are kept and duplicates skipped.
        for ( int i = 0; i < Other.SubDungeonIDs.Count; i++ )
        {
            int SubDungeonID = Other.SubDungeonIDs[i];
            if ( !this.SubDungeonIDs.Contains( SubDungeonID ) ) SubDungeonIDs.Add( SubDungeonID );
        }
        this.TilesetIndex = Other.TilesetIndex;
    }

    /// <summary>
    /// Writes the node as a delimited run of ints and bools, and DeserializeFrom must read back in
    /// this same order. Node references go out as NodeIDs. SubChunks and SideLinksTo are not
    /// written, since they are rebuilt from the children's parent IDs and from the side links'
    /// inverses.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( this.NodeID );
        Buffer.AddDelimiterAnd( (int)this.NodeType );
        // -1 marks a root node, and ProcessAfterDeserializationLogic skips the parent lookup for
        // it.
        Buffer.AddDelimiterAnd( this.ParentNode == null ? -1 : this.ParentNode.NodeID );
        Buffer.AddDelimiterAnd( this.Floor );
        Buffer.AddDelimiterAnd( this.TilesetIndex );
        Buffer.AddDelimiterAnd( this.HasBeenDestroyed );
        Buffer.AddDelimiterAnd( this.HasStash );
        Buffer.AddDelimiterAnd( this.HasWarpGate );
        Buffer.AddDelimiterAnd( this.ChunkID );
        Buffer.AddDelimiterAnd( this.ExtraExitIndex );
        Buffer.AddDelimiterAnd( this.HasBeenScouted );

        // Each list is written as its count followed by that many IDs, which is how
        // DeserializeFrom knows how many to read.
        Buffer.AddDelimiterAnd( this.SubDungeonIDs.Count );
        for ( int i = 0; i < SubDungeonIDs.Count; i++ )
            Buffer.AddDelimiterAnd( SubDungeonIDs[i] );

        Buffer.AddDelimiterAnd( this.SideLinksFrom.Count );
        for ( int i = 0; i < SideLinksFrom.Count; i++ )
            Buffer.AddDelimiterAnd( SideLinksFrom[i].NodeID );
    }

    /// <summary>
    /// Reads fields in SerializeTo's order. Any reference to another node is kept as a raw ID,
    /// because the node it names may not have been read yet. Fields absent from older region data
    /// keep their defaults. Dungeon is left unset until ProcessAfterDeserializationLogic runs.
    /// </summary>
    public static DungeonNode DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsFromNetwork, int FromRegionSerializationVersion )
    {
        DungeonNode Result = new DungeonNode();
        Result.NodeID = InputBuffer.ReadInt32();
        Result.NodeType = (DungeonNodeType)InputBuffer.ReadInt32();
        // Only disk data older than region version 40 has GroundLevelPotentialWindshelter mapped
        // to GroundLevelNormal. Network data is always read as written.
        if ( FromRegionSerializationVersion < 40 && !IsFromNetwork )
        {
            if ( Result.NodeType == DungeonNodeType.GroundLevelPotentialWindshelter ) Result.NodeType = DungeonNodeType.GroundLevelNormal;
        }
        Result.deserialized_ParentNodeIDToLinkTo = InputBuffer.ReadInt32();
        Result.Floor = InputBuffer.ReadInt32();
        Result.TilesetIndex = InputBuffer.ReadInt32();
        Result.HasBeenDestroyed = InputBuffer.ReadBool();
        // Region data before version 36 carries no stash flag, so HasStash stays false. Network
        // reads also pass this test only when the version given is 36 or higher.
        if (FromRegionSerializationVersion >= 36) Result.HasStash = InputBuffer.ReadBool();
        // Before version 47 no warp gate flag is stored, and HasWarpGate stays false.
        if (FromRegionSerializationVersion >= 47) Result.HasWarpGate = InputBuffer.ReadBool();
        Result.ChunkID = InputBuffer.ReadInt32();
        Result.ExtraExitIndex = InputBuffer.ReadInt32();
        Result.HasBeenScouted = InputBuffer.ReadBool();

        int SubDungeonCount = InputBuffer.ReadInt32();
        for ( int i = 0; i < SubDungeonCount; i++ )
            Result.SubDungeonIDs.Add( InputBuffer.ReadInt32() );

        int SideLinkCount = InputBuffer.ReadInt32();
        // A count of zero leaves deserialized_SideLinksFrom null rather than an empty array.
        if ( SideLinkCount > 0 )
        {
            List<int> SideLinkIDs = new List<int>();
            for ( int i = 0; i < SideLinkCount; i++ )
                SideLinkIDs.Add( InputBuffer.ReadInt32() );
            Result.deserialized_SideLinksFrom = SideLinkIDs.ToArray();
        }
        return Result;
    }

    /// <summary>
    /// Second stage of loading, run once every node of the dungeon is in its list. It turns the
    /// stored IDs into object links, filling both sides of each relation with duplicate checks, and
    /// binds the chunk's metadata back to this node. IDs with no matching node are skipped without
    /// error.
    /// </summary>
    public void ProcessAfterDeserializationLogic( DungeonMetadata CurrentDungeon, Region ParentRegion )
    {
        this.Dungeon = CurrentDungeon;

        // Attaching the child to the parent's SubChunks here means sub-chunk order follows the
        // order in which children are processed.
        if ( this.deserialized_ParentNodeIDToLinkTo >= 0 )
        {
            this.ParentNode = Dungeon.FindNodeByID( deserialized_ParentNodeIDToLinkTo );
            // The ID check keeps the parent from listing the same child twice if this runs more
            // than once.
            if ( this.ParentNode != null && !this.ParentNode.GetDoesNodeHaveSubChunkWithID( this.NodeID ) )
                this.ParentNode.SubChunks.Add( this );
        }

        //now, do the side links
        if ( deserialized_SideLinksFrom != null && deserialized_SideLinksFrom.Length > 0 )
        {
            DungeonNode Other;
            for ( int i = 0; i < this.deserialized_SideLinksFrom.Length; i++ )
            {
                // Each stored ID names a node linking into this one. The link is recorded here as
                // From and on the other node as To.
                Other = CurrentDungeon.FindNodeByID( this.deserialized_SideLinksFrom[i] );
                if ( Other != null )
                {
                    //add the from and also the inverse of it to the other one
                    if ( !this.GetDoesNodeHaveSideLinkFromID( Other.NodeID ) )
                        this.SideLinksFrom.Add( Other );
                    if ( !Other.GetDoesNodeHaveSideLinkToID( this.NodeID ) )
                        Other.SideLinksTo.Add( this );
                }
            }
        }

        // ParentRegion is used only when ChunkID is 0 or more. A chunk ID with no metadata in the
        // region leaves the node unbound.
        if ( this.ChunkID >= 0 )
        {
            ChunkMetadata Metadata = ParentRegion.FindMetadataForChunkID( this.ChunkID );
            if ( Metadata != null )
            {
                // This back-reference is what CheckIfCurrentDungeonNodeTypeNeedsToChange tests
                // with C.Metadata.DungeonNode before saving a stash.
                Metadata.DungeonNode = this;
            }
        }
    }
}
