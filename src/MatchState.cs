/// <summary>
/// Three states numbered from zero: None 0, Ready 1, InProgress 2.
/// </summary>
public enum MatchState
{
    None,
    Ready,
    InProgress
}
