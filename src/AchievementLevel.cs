/// <summary>
/// Three levels where Bronze is 0, Silver 1 and Gold 2.
/// </summary>
public enum AchievementLevel
{
    Bronze,
    Silver,
    Gold
}
