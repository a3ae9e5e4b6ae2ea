using Zenmevel.Universal;

namespace Zenmevel.AIW2.Core
{
    /// <summary>
    /// Fired on mouseover; it carries no arguments.
    /// </summary>
    public delegate void ZenmevelControlMouseoverDelegate();
}
