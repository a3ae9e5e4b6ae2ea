/// <summary>
/// Multi-stage process kinds; None is 0 and GameInit is 1.
/// </summary>
public enum MultiStageProcessType
{
    None,
    GameInit,
}
