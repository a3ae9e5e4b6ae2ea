using Zenmevel.Universal;

namespace Zenmevel.AIW2.Core
{
    public enum ChunkCreationType
    {
        /// <summary>
        /// Normal is 0 and the default creation type.
        /// </summary>
        Normal,
        MainMenuBackground
    }
}
