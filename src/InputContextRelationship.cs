/// <summary>
/// How one input context relates to another; None is 0.
/// </summary>
public enum InputContextRelationship
{
    None,
    Overrides,
    OverridedBy,
}
