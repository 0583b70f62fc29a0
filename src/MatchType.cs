/// <summary>
/// Two match kinds, with Custom as 0 and Ranked as 1.
/// </summary>
public enum MatchType
{
    Custom,
    Ranked
}
