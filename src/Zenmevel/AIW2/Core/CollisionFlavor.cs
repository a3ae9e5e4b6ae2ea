using Zenmevel.Universal;

namespace Zenmevel.AIW2.Core
{
    public enum CollisionFlavor
    {
        /// <summary>
        /// Regular is 0, the default flavor.
        /// </summary>
        Regular,
        EitherPartyIsASpell
    }
}
