using Zenmevel.Universal;

namespace Zenmevel.AIW2.Core
{
    public enum ButtonPanel
    {
        /// <summary>
        /// None is 0, the default panel.
        /// </summary>
        None,
        Center,
        Top,
        Bottom
    }
}
