/// <summary>
/// Holds one region search outcome: whether anything matched, how many nodes were evaluated and the
/// matching regions; the private constructor leaves Create as the only way to build one.
/// </summary>
public class AStarSearchResult {
    public bool MatchFound = false;
    public int TotalNodesEvaluated = 0;
    public readonly System.Collections.Generic.List<Region> Matches = new System.Collections.Generic.List<Region>();

    private AStarSearchResult() {
    }

    public static AStarSearchResult Create() {
        return new AStarSearchResult();
    }

    public void Clear() {
        this.MatchFound = false;
        this.TotalNodesEvaluated = 0;
        this.Matches.Clear();
    }
}
