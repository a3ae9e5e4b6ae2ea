/// <summary>
/// Holds one pathfinding outcome: whether a route exists, its cost, how many nodes were evaluated
/// and the regions along it, reusable through Clear.
/// </summary>
public class AStarPathfindingResult {
    public bool PathFound = false;
    public int CostOfPath = 0;
    public int TotalNodesEvaluated = 0;
    public readonly System.Collections.Generic.List<Region> Path = new System.Collections.Generic.List<Region>();

    private AStarPathfindingResult() {
    }

    public static AStarPathfindingResult Create() {
        return new AStarPathfindingResult();
    }

    public void Clear() {
        this.PathFound = false;
        this.CostOfPath = 0;
        this.TotalNodesEvaluated = 0;
        // Path is readonly, so it is emptied in place rather than replaced.
        this.Path.Clear();
    }
}
