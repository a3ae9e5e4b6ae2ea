/// <summary>
/// A single position in a stamp grid: its X and Y, the variable placed there, and four neighbour
/// links that start null here and are cleared by the owning stamp's cleanup. The working fields
/// default to null, false or -1. CreateEmpty points Variable at one static blank variable built
/// with the ' ' character, so every empty cell in every stamp shares that same instance, and a
/// change to it is seen by all of them.
/// </summary>
public class ChunkScriptStampCell
{
    public ChunkScriptVariable Variable;
    public ChunkScriptVariable WorkingVariable = null;
    public bool WorkingBool = false;
    public bool HaveLayersBeenPlaced = false;
    public int WorkingInt = -1;
    public int GroupNumber = -1;

    public int X = -1;
    public int Y = -1;
    public ChunkScriptStampCell CellAbove = null;
    public ChunkScriptStampCell CellBelow = null;
    public ChunkScriptStampCell CellToLeft = null;
    public ChunkScriptStampCell CellToRight = null;

    private static ChunkScriptVariable EmptyVariable = ChunkScriptVariable.Create( ' ', null, null, 0, 0 );
    #region Methods
    private ChunkScriptStampCell()
    {

    }

    public static ChunkScriptStampCell CreateEmpty( int X, int Y )
    {
        return new ChunkScriptStampCell()
        {
            Variable = EmptyVariable,
            X = X,
            Y = Y
        };
    }

    public static ChunkScriptStampCell Create( ChunkScriptVariable Variable, int X, int Y )
    {
        return new ChunkScriptStampCell()
        {
            Variable = Variable,
            X = X,
            Y = Y
        };
    }
    #endregion
}
