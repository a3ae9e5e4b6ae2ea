// The line-drawing plug-in's RefInt, moved here from src/ so that the plug-in's own signatures can name it.
/// <summary>
/// Wraps an int in a class so that several holders share one value and all see each other's
/// changes.
/// </summary>
public class RefInt
{
    public int i;
    public RefInt(int value)
    {
        this.i = value;
    }
}
