/*
 * Settlement structure tasks, from building through assignment to upgrade and continued
 * construction. Length equals 7, the member count.
 */
using Zenmevel.Universal;

    public enum CityManagementTaskType
    {
        None,
        BuildStructure,
        AssignNPCToStructure,
        UnassignNPCFromStructure,
        DestroyStructure,
        UpgradeStructure,
        ContinueConstructionOfStructure,
        Length
    }
