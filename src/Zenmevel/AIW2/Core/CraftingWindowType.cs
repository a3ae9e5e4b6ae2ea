using Zenmevel.Universal;

namespace Zenmevel.AIW2.Core
{
    public enum CraftingWindowType
    {
        //order corresponds with the order of tabs, left to right
        EquipKnown = 0,
        LearnNew,
        Reference
    }
}
