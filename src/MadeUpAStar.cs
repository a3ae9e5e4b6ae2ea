using System;
using System.Collections.Generic;

/// <summary>
/// Not thread-safe or re-entrant: the results and working sets are static and shared, so each call
/// clears them and a caller must copy a result before the next call.
/// </summary>
public static class MadeUpAStar {
    public static readonly AStarPathfindingResult pathfindingResult = AStarPathfindingResult.Create();
    public static readonly AStarSearchResult searchResult = AStarSearchResult.Create();
    private static readonly AStarSet openSet = AStarSet.Create();
    private static readonly AStarSet closedSet = AStarSet.Create();

    private class AStarNodeWorkingData {
        //immutables
        public Region Region;
        public AStarNodeWorkingData PreviousNode;
        public int CostFromStart;
        public int EstimatedCostToGoal;

        //mutables
        public AStarNodeWorkingData NextNode;

        private AStarNodeWorkingData() {
        }

        public static AStarNodeWorkingData Create() {
            return new AStarNodeWorkingData();
        }
    }

    private class AStarSet {
        private readonly List<MadeUpAStar.AStarNodeWorkingData> _list = new List<AStarNodeWorkingData>();

        private AStarSet() {
        }

        public static AStarSet Create() {
            return new AStarSet();
        }

        public bool IsEmpty {
            get { return _list.Count == 0; }
        }

        public void Add(MadeUpAStar.AStarNodeWorkingData nodeWorkingData) {
            // Inserting at index 0 makes the newest node win ties in PopLowestCostElement. Lookups
            // and pops are linear scans.
            _list.Insert(0, nodeWorkingData);
        }

        public AStarNodeWorkingData GetWorkingDataForRegion(Region Region) {
            for (int i=0;i<_list.Count;i++) {
                if (_list[i].Region == Region) return _list[i];
            }
            return null;
        }

        public bool Contains(Region Region) {
            for (int i=0;i<_list.Count;i++) {
                if (_list[i].Region == Region) return true;
            }
            return false;
        }

        public int Size {
            get { return _list.Count; }
        }

        public void Clear() {
            _list.Clear();
        }

        public AStarNodeWorkingData PopLowestCostElement() {
            AStarNodeWorkingData result = null;

            for ( int i=0;i<_list.Count;i++) {
                AStarNodeWorkingData element = _list[i];
                // Ties keep the earliest entry. Add inserts at the front, so among equal totals
                // the newest node is chosen.
                if (result == null || element.CostFromStart+element.EstimatedCostToGoal < result.CostFromStart+result.EstimatedCostToGoal)
                    result = element;
            }

            if (result != null)
                _list.Remove(result);

            return result;
        }

        public void Remove(MadeUpAStar.AStarNodeWorkingData WorkingDataToRemove) {
            _list.Remove(WorkingDataToRemove);
        }
    }

    /// <summary>
    /// PathFound is false if not able to get there. Otherwise, Path holds the route, ending with GoalNode.
    /// </summary>
    public static AStarPathfindingResult FindPath(Region StartingNode, Region GoalNode, bool RequireSafeNPCTravelPath, bool RequireNonHostileTerrain) {
        pathfindingResult.Clear();
        Region StartServ = StartingNode;
        Region EndServ = GoalNode;

        openSet.Clear();
        closedSet.Clear();
        MadeUpAStar.AStarNodeWorkingData startNodeData = MadeUpAStar.AStarNodeWorkingData.Create();
        startNodeData.Region = StartServ;
        startNodeData.PreviousNode = null;
        startNodeData.CostFromStart = 0;
        startNodeData.EstimatedCostToGoal = 0;

        openSet.Add(startNodeData);
        AStarNodeWorkingData current = null;
        // The loop ends once current is set or the open set runs dry. An empty open set without a
        // goal means PathFound stays false.
        while (!openSet.IsEmpty && current == null) {
            MadeUpAStar.AStarNodeWorkingData mostOptimalPlace = openSet.PopLowestCostElement();
            // A goal that fails the terrain or shelter rule is skipped with continue before being
            // closed, so it is dropped for good; since the goal enters the open set only once,
            // FindPath then reports no path.
            if (mostOptimalPlace.Region == EndServ) {
                //reached the goal

                if (RequireNonHostileTerrain && mostOptimalPlace.Region.TypeData.IsHostileTerrain) {
                    continue; //keep searching
                }
                if (RequireSafeNPCTravelPath && !mostOptimalPlace.Region.GetHasUsableWindShelterOrRoad(true)) {
                    continue; //keep searching
                }

                current = mostOptimalPlace;
            }

            closedSet.Add(mostOptimalPlace);

            // With safe travel required, only regions that are non-hostile and have shelter or a
            // road are expanded. A start that fails this gets no neighbours, and no path is found
            // unless it is the goal.
            if ( RequireSafeNPCTravelPath && !( !mostOptimalPlace.Region.TypeData.IsHostileTerrain && mostOptimalPlace.Region.GetHasUsableWindShelterOrRoad(true) ) ) {
                continue;
            }
            if ( RequireNonHostileTerrain && mostOptimalPlace.Region.TypeData.IsHostileTerrain ) {
                continue;
            }

            for (int i = 0; i < Configuration.FourCardinalAdjacencyArrays[1].Count; i++) {
                //this is the FourCardinal array, so it goes to the adjacent thing
                ZenmevelPoint offset = Configuration.FourCardinalAdjacencyArrays[1][i];
                Region potentialRegion = World.Instance.FindRegionAtWorldMapLocation(mostOptimalPlace.Region.WorldMapCoordinateX + offset.X, mostOptimalPlace.Region.WorldMapCoordinateY + offset.Y);
                if (potentialRegion != null
                    && !closedSet.Contains(potentialRegion)
                    && !openSet.Contains(potentialRegion)
                    ) {

                    MadeUpAStar.AStarNodeWorkingData data = MadeUpAStar.AStarNodeWorkingData.Create();
                    data.Region = potentialRegion;
                    data.PreviousNode = mostOptimalPlace;
                    data.CostFromStart = mostOptimalPlace.CostFromStart + 1;
                    int xDifference = EndServ.WorldMapCoordinateX - potentialRegion.WorldMapCoordinateX;
                    if (xDifference < 0) xDifference = -xDifference;
                    int yDifference = EndServ.WorldMapCoordinateY - potentialRegion.WorldMapCoordinateY;
                    if (yDifference < 0) yDifference = -yDifference;
                    data.EstimatedCostToGoal = xDifference + yDifference;

                    //Making infrastructure super juicy
                    if (!potentialRegion.GetHasUsableWindShelterOrRoad(true))
                        data.EstimatedCostToGoal += data.EstimatedCostToGoal + data.EstimatedCostToGoal + data.EstimatedCostToGoal;

                    openSet.Add(data);
                }
            }
        }

        if (current != null) {
            //We have a valid path! Build it

            pathfindingResult.PathFound = true;
            // Counts the nodes left in both sets plus one for the goal node, which was popped but
            // never re-added when the loop ended.
            pathfindingResult.TotalNodesEvaluated = openSet.Size + closedSet.Size + 1;
            //start by going backward until we get to the start.
            AStarNodeWorkingData intermediateCurrent = current;
            // Path cost counts steps; this first increment covers the goal itself, and the walk
            // back adds one per intermediate node.
            pathfindingResult.CostOfPath++;
            // Stops one node short of the start, so the start region is never in Path; Path begins
            // at the first step away from the start.
            while (intermediateCurrent.PreviousNode != null && intermediateCurrent.PreviousNode.PreviousNode != null) { //one more time, to not hit the starting point
                pathfindingResult.CostOfPath++;
                // NextNode is set only on the back walk, so it forms a forward chain from the
                // first step up to the goal.
                intermediateCurrent.PreviousNode.NextNode = intermediateCurrent;
                intermediateCurrent = intermediateCurrent.PreviousNode;
            }
            //Now go forward, building our result
            pathfindingResult.Path.Add(intermediateCurrent.Region);
            while (intermediateCurrent.NextNode != null) {
                pathfindingResult.Path.Add(intermediateCurrent.NextNode.Region);
                intermediateCurrent = intermediateCurrent.NextNode;
            }
            //Add the goal unless the forward walk already ended on it
            if (intermediateCurrent != current)
                pathfindingResult.Path.Add(current.Region);
        }

        openSet.Clear();
        closedSet.Clear();
        return pathfindingResult;
    }

    /// <summary>
    /// Unlike find path, this just goes out and finds regions that match the criteria. Stops after either StopAfterNResults have occurred, or when it's run out of space.
    /// </summary>
    public static AStarSearchResult SearchForAccessibleNodes(Region StartingNode, RegionFilterType TraversalFilter, RegionFilterType MatchFilter, int StopAfterNResults) {
        bool filterToSafeTravelNetwork = TraversalFilter.Contains(RegionFilterType.IsOnSafeTravelNetwork);
        
        searchResult.Clear();
        Region StartServ = StartingNode;
        

        openSet.Clear();
        closedSet.Clear();
        
        MadeUpAStar.AStarNodeWorkingData startNodeData = MadeUpAStar.AStarNodeWorkingData.Create();
        startNodeData.Region = StartServ;
        startNodeData.PreviousNode = null;
        startNodeData.CostFromStart = 0;
        startNodeData.EstimatedCostToGoal = 0;
        
        // A start that fails the traversal filter is never searched, and the result comes back
        // empty.
        if ( startNodeData.Region.MatchesExtendedFilter( TraversalFilter, StartServ.SuperRegion.SuperRegionPrimaryKeyID ) )
            openSet.Add( startNodeData ); //only add it to the searching set if it can be considered searchable

        while (!openSet.IsEmpty) {
            MadeUpAStar.AStarNodeWorkingData mostOptimalPlace = openSet.PopLowestCostElement();
            closedSet.Add(mostOptimalPlace);

            // A region that fails the traversal filter is closed but neither matched nor expanded,
            // so it stays out of the results and blocks the search from going through it.
            if (!mostOptimalPlace.Region.MatchesExtendedFilter(TraversalFilter, StartingNode.SuperRegion.SuperRegionPrimaryKeyID)) {
                continue; //don't keep searching, as this doesn't work as traversible
            }

            if (mostOptimalPlace.Region.MatchesExtendedFilter(MatchFilter, StartingNode.SuperRegion.SuperRegionPrimaryKeyID)) {
                // Checks for duplicates because a reopened region can be popped and matched a
                // second time.
                if ( !searchResult.Matches.Contains( mostOptimalPlace.Region ) ) {
                    //got something!
                    searchResult.Matches.Add( mostOptimalPlace.Region );
                    // Zero or a negative StopAfterNResults means no limit; the search runs until
                    // every reachable region is closed.
                    if (StopAfterNResults > 0 && searchResult.Matches.Count >= StopAfterNResults) {
                        break;
                    }
                }
            }

            for (int i=0; i<Configuration.FourCardinalAdjacencyArrays[1].Count; i++) {
                //this is the FourCardinal array, so it goes to the adjacent thing
                ZenmevelPoint offset = Configuration.FourCardinalAdjacencyArrays[1][i];
                Region potentialRegion = World.Instance.FindRegionAtWorldMapLocation(mostOptimalPlace.Region.WorldMapCoordinateX + offset.X, mostOptimalPlace.Region.WorldMapCoordinateY + offset.Y);
                if (potentialRegion != null
                    && !openSet.Contains(potentialRegion)
                    ) {

                    MadeUpAStar.AStarNodeWorkingData data = closedSet.GetWorkingDataForRegion(potentialRegion);
                    if ( data != null ) { //if we have already checked this one...
                        // On the safe travel network, a region reached from a node without shelter
                        // or road is taken out of the closed set and queued again, so it can be
                        // evaluated once more.
                        if ( filterToSafeTravelNetwork && !mostOptimalPlace.Region.GetHasUsableWindShelterOrRoad( true ) ) {
                            //remove it from the closed set so it gets evaluated again
                            closedSet.Remove( data );
                        } else {
                            continue; //keep it where it is, and don't go trying to think about what the estimates are. It has already done that.
                        }
                    } else {
                        data = MadeUpAStar.AStarNodeWorkingData.Create(); //if we haven't checked it, we need to make an actual set for it
                        data.Region = potentialRegion;
                    }

                    //if we got this far, we need to redo the stuff below
                    data.PreviousNode = mostOptimalPlace;
                    data.CostFromStart = mostOptimalPlace.CostFromStart + 1;
                    // Distance is measured from the start, not to a goal, so the nearest regions
                    // are popped first and matches come back roughly by nearness. For example, the
                    // offset (2,-3) from the start gives an estimate of 5.
                    int xDifference = StartingNode.WorldMapCoordinateX - potentialRegion.WorldMapCoordinateX;
                    if (xDifference < 0) xDifference = -xDifference;
                    int yDifference = StartingNode.WorldMapCoordinateY - potentialRegion.WorldMapCoordinateY;
                    if (yDifference < 0) yDifference = -yDifference;
                    data.EstimatedCostToGoal = xDifference + yDifference;

                    openSet.Add(data);
                }
            }
        }

        openSet.Clear();
        closedSet.Clear();
        return searchResult;
    }
}
