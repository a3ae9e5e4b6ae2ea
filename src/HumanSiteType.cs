/// <summary>
/// Human site kinds, from WindShelter (1) to Settlement (3); Length is 4.
/// </summary>
public enum HumanSiteType
{
    None,
    WindShelter,
    Outpost,
    Settlement,
    Length,
}
