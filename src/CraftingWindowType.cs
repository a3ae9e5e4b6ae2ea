using Zenmevel.Universal;

    public enum CraftingWindowType
    {
        //order corresponds with the order of tabs, left to right
        EquipKnown = 0,
        LearnNew,
        Reference
    }
